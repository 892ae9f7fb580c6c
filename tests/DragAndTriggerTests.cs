/*
 * Exercises the drag components and the 2D event triggers on objects built in code, with
 * PointerHost supplying pointer input and EngineHost advancing time. The drag and body-trigger
 * tests build their objects inside Scene, which registers and loads a one-off scene so the objects
 * wake with their fields already set. The other tests create objects directly and raise collision,
 * trigger and visibility messages by hand with SendMessage. Screen turns world points into pointer
 * positions through the shared camera, so a camera must exist before it is called. Near compares
 * only x and y, and depth is checked separately.
 */
using System.Collections.Generic;
using System.Linq;
using Elnetec.DragSystem;
using Elnetec.Example;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elnetec.Tests
{
    public class DragAndTriggerTests : Host
    {
        /// <summary>
        /// Assigned either inside Scene or directly by a test, and read by Screen, so it must be
        /// set before any pointer position is computed.
        /// </summary>
        private Camera camera;

        // Builds the objects as a scene with a main camera, so they wake with their fields set, and runs its first frame.
        private void Scene(System.Action build)
        {
            // Every call registers its build action under the same name "Test" and loads it at
            // once. The camera is created first, so build and later Screen calls can rely on it.
            EngineHost.RegisterScene("Test", () =>
            {
                camera = Scenes.MainCamera(new Vector3(0f, 0f, -10f));
                build();
            });
            SceneManager.LoadScene("Test");
            EngineHost.Step(0.02f);
        }

        /// <summary>
        /// Maps a point on the z = 0 world plane to screen pixels, so pointer events land on known
        /// world spots. The depth of the resulting Vector3 is dropped by the Vector2 conversion.
        /// </summary>
        private Vector2 Screen(float x, float y)
        {
            return camera.WorldToScreenPoint(new Vector3(x, y, 0f));
        }

        /// <summary>
        /// Fails when the x,y distance is 0.01 or more. The implicit Vector3 to Vector2 conversion
        /// discards actual's z, so any depth that matters needs its own assert.
        /// </summary>
        private static void Near(Vector2 expected, Vector3 actual)
        {
            Assert.True(Vector2.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
        }

        /// <summary>
        /// The piece starts at (1, 0, 2). It should follow the pointer in x and y while keeping z
        /// at 2, and glide back to its start once released, because BackToStartWhenReleased is set.
        /// </summary>
        [Fact]
        public void ASmoothDragFollowsThePointerAndGoesHomeWhenReleased()
        {
            SmoothDampDrag drag = null;
            Scene(() =>
            {
                drag = Scenes.Object<SmoothDampDrag>("Piece");
                drag.transform.position = new Vector3(1f, 0f, 2f);
                drag.UseActualPositionAtStart = true;
                drag.BackToStartWhenReleased = true;
            });
            int started = 0, ended = 0;
            drag.OnDragStarted.AddListener(() => started++);
            drag.OnDragEnded.AddListener(() => ended++);

            PointerHost.Down(drag.gameObject, Screen(1f, 0f));
            PointerHost.Drag(drag.gameObject, Screen(3f, -1f));
            // One second of frames lets the smoothed motion settle within the 0.01 tolerance of
            // the pointer's world spot.
            EngineHost.Run(1f);
            Near(new Vector2(3f, -1f), drag.transform.position);
            Assert.Equal(2f, drag.transform.position.z);
            Assert.True(drag.IsDragged);

            PointerHost.Up(drag.gameObject, Screen(3f, -1f));
            EngineHost.Run(1f);
            Near(new Vector2(1f, 0f), drag.transform.position);
            // One press and one release must raise exactly one start event and one end event.
            Assert.Equal((1, 1), (started, ended));
        }

        /// <summary>
        /// The piece sits under a board at x = 5, so its allowed local rect from (-1, -1) to (1, 1)
        /// covers world x 4 to 6 and world y -1 to 1.
        /// </summary>
        [Fact]
        public void ADragFollowsOnePointerWithinItsLimits()
        {
            SmoothDampDrag drag = null;
            Scene(() =>
            {
                var board = Scenes.Object("Board");
                board.transform.position = new Vector3(5f, 0f, 0f);
                drag = Scenes.Object<SmoothDampDrag>("Piece", board.transform);
                drag.LimitLocalPosition = true;
                drag.AllowedLocalPosition = new Rect(-1f, -1f, 2f, 2f);
            });

            // Pointer 0 presses first and owns the drag. The press, drag and release of pointer 1
            // happen in between and must neither move the piece nor end the drag.
            PointerHost.Down(drag.gameObject, Screen(5f, 0f), 0);
            PointerHost.Down(drag.gameObject, Screen(2f, 2f), 1);
            PointerHost.Drag(drag.gameObject, Screen(-3f, -3f), 1);
            PointerHost.Drag(drag.gameObject, Screen(10f, 0.5f), 0);
            PointerHost.Up(drag.gameObject, Screen(2f, 2f), 1);
            EngineHost.Run(1f);
            Assert.True(drag.IsDragged);
            // Pointer 0 pressed at the piece's own spot and was dragged to world (10, 0.5), which
            // is local (5, 0.5). The local x is clamped to the rect's maximum of 1, giving local
            // (1, 0.5) and world (6, 0.5).
            Near(new Vector2(6f, 0.5f), drag.transform.position);

            int ended = 0;
            drag.OnDragEnded.AddListener(() => ended++);
            // Disabling the component while it is held must end the drag at once and raise
            // OnDragEnded exactly once, with no pointer up.
            drag.enabled = false;
            Assert.False(drag.IsDragged);
            Assert.Equal(1, ended);
        }

        [Fact]
        public void BodyDragsPushOrPinTheirBodiesWhilePressed()
        {
            Rigidbody2D right = null, left = null;
            AnchorDrag lid = null;
            Scene(() =>
            {
                right = Scenes.Object<Rigidbody2D>("Right");
                right.mass = 2f;
                var drag = right.gameObject.AddComponent<ForceDrag>();
                drag.ConstrainY = true;
                drag.LimitDragDuration = true;
                drag.MaxDragDuration = 0.1f;
                left = Scenes.Object<Rigidbody2D>("Left");
                left.gameObject.AddComponent<ForceDrag>().ConstrainLeft = true;
                lid = Scenes.Object<AnchorDrag>("Lid");
                lid.JointToDrag = lid.gameObject.AddComponent<FixedJoint2D>();
                lid.JointToDrag.autoConfigureConnectedAnchor = false;
                lid.JointToDrag.anchor = new Vector2(0.5f, 0f);
            });
            // The lid's joint starts disabled and is expected to be on only while the lid is
            // pressed.
            Assert.False(lid.JointToDrag.enabled);

            PointerHost.Down(right.gameObject, Screen(3f, 3f));
            PointerHost.Down(left.gameObject, Screen(-3f, 3f));
            PointerHost.Down(lid.gameObject, Screen(2f, 1f));
            EngineHost.Step(0.02f);
            // After one 0.02 s step the expected values fit a push of length 1 toward each press
            // point, (±√0.5, √0.5). Right, constrained to y and given mass 2, keeps only half its
            // x part. Left keeps only its y part.
            Near(new Vector2(Mathf.Sqrt(0.5f) / 2f, 0f), right.velocity);
            Near(new Vector2(0f, Mathf.Sqrt(0.5f)), left.velocity);

            // By 0.22 s the 0.1 s limit on right's drag has passed. Its velocity is therefore
            // recorded and must not change over a further 0.2 s, while left, which has no limit,
            // keeps speeding up past 1.
            EngineHost.Run(0.2f);
            var pushed = right.velocity;
            Assert.True(lid.JointToDrag.enabled);
            // With its anchor at (0.5, 0) pinned under the press at (2, 1), the lid settles at
            // (1.5, 1).
            Near(new Vector2(1.5f, 1f), lid.transform.position);
            PointerHost.Up(lid.gameObject, Screen(2f, 1f));
            EngineHost.Run(0.2f);
            Assert.Equal(pushed, right.velocity);
            Assert.True(left.velocity.y > 1f);
            Assert.False(lid.JointToDrag.enabled);
        }

        /// <summary>
        /// No Scene and no physics step produce these events: every collision and trigger message
        /// is sent by hand.
        /// </summary>
        [Fact]
        public void CollisionsAndTriggersRaiseTheirEventsOnTheirConditions()
        {
            var hit = Scenes.Object<CollisionEventTrigger2D>("Hit");
            var far = Scenes.Object<CollisionEventTrigger2D>("Far");
            far.EventReceiver = Scenes.Object("Listener").transform;
            far.transform.position = new Vector3(20f, 0f, 0f);
            var other = Scenes.Object<BoxCollider2D>("Other");
            var impacts = new List<float>();
            hit.OnCollisionEnter.AddListener(impacts.Add);
            far.OnCollisionEnter.AddListener(impacts.Add);

            hit.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(other, new Vector2(1.5f, 0f)));
            hit.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(other, new Vector2(0f, -6f)));
            far.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(other, new Vector2(1f, 0f)));
            // Only hit adds values: 0.5 and 1 for relative velocities of length 1.5 and 6. Far's
            // collision adds nothing; far has an EventReceiver set and stands at x = 20.
            Assert.Equal(new[] { 0.5f, 1f }, impacts);

            // Two contacts leaving start one fade; contact going on stops it before its end.
            int slideEnds = 0;
            hit.SlidingSmoothTime = 0.1f;
            hit.OnSlideEnd.AddListener(() => slideEnds++);
            hit.GetComponent<Rigidbody2D>().velocity = new Vector2(1f, 0f);
            // A collision with one contact point is resent on every 0.02 s step for 20 steps while
            // hit moves at (1, 0).
            var sliding = new Collision2D(other, Vector2.zero, new ContactPoint2D());
            for (int i = 0; i < 20; i++)
            {
                hit.gameObject.SendMessage("OnCollisionStay2D", sliding);
                EngineHost.Step(0.02f);
            }
            hit.gameObject.SendMessage("OnCollisionExit2D", sliding);
            hit.gameObject.SendMessage("OnCollisionExit2D", sliding);
            // Two seconds is far past the 0.1 s SlidingSmoothTime, so any fade that started has
            // finished. The count must be one despite the two exits.
            EngineHost.Run(2f, 0.02f);
            Assert.Equal(1, slideEnds);
            for (int i = 0; i < 20; i++)
            {
                hit.gameObject.SendMessage("OnCollisionStay2D", sliding);
                EngineHost.Step(0.02f);
            }
            hit.gameObject.SendMessage("OnCollisionExit2D", sliding);
            // Here only a single step passes after the exit before contact returns, and the count
            // must still be one two seconds later.
            EngineHost.Step(0.02f);
            hit.gameObject.SendMessage("OnCollisionStay2D", sliding);
            EngineHost.Run(2f, 0.02f);
            Assert.Equal(1, slideEnds);

            // Four enter messages must yield three events, so one repeated enter of other is
            // dropped. Both exits pass through, and the exit-with-source event hands out the
            // zone's own game object.
            var zone = Scenes.Object<TriggerColliderEventTrigger2D>("Zone");
            var entered = new List<Collider2D>();
            var exited = new List<Collider2D>();
            zone.OnTriggerEnterEvent2D.AddListener(entered.Add);
            zone.OnTriggerExitEvent2D.AddListener(exited.Add);
            GameObject source = null;
            zone.OnTriggerExitWithSource2D.AddListener((go, c) => source = go);
            // A collider added to far gives the zone a second, distinct collider.
            var second = far.gameObject.AddComponent<BoxCollider2D>();
            zone.gameObject.SendMessage("OnTriggerEnter2D", other);
            zone.gameObject.SendMessage("OnTriggerEnter2D", second);
            zone.gameObject.SendMessage("OnTriggerEnter2D", other);
            EngineHost.Step();
            zone.gameObject.SendMessage("OnTriggerEnter2D", other);
            zone.gameObject.SendMessage("OnTriggerExit2D", other);
            zone.gameObject.SendMessage("OnTriggerExit2D", second);
            Assert.Equal(new[] { other, second, other }, entered);
            Assert.Equal(new[] { other, second }, exited);
            Assert.Equal(zone.gameObject, source);
        }

        /// <summary>
        /// Builds a hinge limited to ±10 degrees and spinning at -600 degrees per second, so it
        /// reaches its lower limit within the first frames.
        /// </summary>
        private static HingeJointEventTrigger2D Hinge(string name)
        {
            var trigger = Scenes.Object<HingeJointEventTrigger2D>(name);
            trigger.GetComponent<HingeJoint2D>().useLimits = true;
            trigger.GetComponent<HingeJoint2D>().limits = new JointAngleLimits2D { min = -10f, max = 10f };
            trigger.GetComponent<Rigidbody2D>().angularVelocity = -600f;
            return trigger;
        }

        [Fact]
        public void BodyTriggersReportLimitsMovementAndStillness()
        {
            HingeJointEventTrigger2D hinge = null, mute = null;
            RigidbodyVelocityEventTrigger2D mover = null;
            StationaryEventTrigger2D still = null;
            Scene(() =>
            {
                hinge = Hinge("Hinge");
                mute = Hinge("Mute");
                // Only hinge turns speed into strength. Mute keeps its default, and none of its
                // events may reach others.
                hinge.VelocityToStrength = 0.001f;
                mover = Scenes.Object<RigidbodyVelocityEventTrigger2D>("Mover");
                mover.VelocityToStrength = 1f;
                still = Scenes.Object<StationaryEventTrigger2D>("Still");
            });
            var lower = new List<float>();
            var others = new List<float>();
            hinge.OnLowerLimit.AddListener(lower.Add);
            hinge.OnUpperLimit.AddListener(others.Add);
            mute.OnLowerLimit.AddListener(others.Add);
            int starts = 0, outOfRange = 0, stills = 0;
            var moves = new List<float>();
            var stationary = new List<float>();
            mover.OnStartMovement.AddListener(s => starts++);
            mover.OnMove.AddListener(moves.Add);
            mover.OnOutOfRange.AddListener(() => outOfRange++);
            mover.OnStationary.AddListener(stationary.Add);
            still.OnStationary2D.AddListener(() => stills++);

            // Still raises nothing in the first 0.08 s and twice by 0.12 s. After one step of
            // motion, 0.1 s of rest raises nothing more.
            EngineHost.Run(0.08f, 0.02f);
            Assert.Equal(0, stills);
            EngineHost.Run(0.04f, 0.02f);
            Assert.Equal(2, stills);
            still.GetComponent<Rigidbody2D>().velocity = Vector2.one;
            EngineHost.Step(0.02f);
            still.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            EngineHost.Run(0.1f, 0.02f);
            Assert.Equal(2, stills);

            Assert.Empty(others);
            // The spin of 600 degrees per second times VelocityToStrength 0.001 gives the 0.6 of
            // the first lower-limit event.
            Assert.Equal(0.6f, lower[0], 0.01f);

            // Mover runs at speed 3 for 0.1 s and then rests. Nothing stationary is reported in
            // the first 0.06 s of rest, but one report arrives within the next 0.04 s.
            mover.GetComponent<Rigidbody2D>().velocity = new Vector2(3f, 0f);
            EngineHost.Run(0.1f, 0.02f);
            mover.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            EngineHost.Run(0.06f, 0.02f);
            Assert.Empty(stationary);
            EngineHost.Run(0.04f, 0.02f);
            Assert.Equal((1, 1), (starts, outOfRange));
            // The first move value of 0.06 matches speed 3 times a 0.02 s step times
            // VelocityToStrength 1. The single stationary value must equal the average of all
            // moves to four decimals.
            Assert.Equal(0.06f, moves[0], 0.001f);
            Assert.Equal(moves.Average(), Assert.Single(stationary), 4);
        }

        [Fact]
        public void OutOfScreenPointerAndInstantiatorTriggersRaiseAndSpawn()
        {
            // This test builds its camera directly, without Scene, because Screen needs one for
            // the press.
            camera = Scenes.MainCamera(new Vector3(0f, 0f, -10f));
            var seen = Scenes.Object<SpriteRenderer>("Seen").gameObject.AddComponent<OutOfScreenEventTrigger>();
            var parent = Scenes.Object("Parent");
            // The parent's zero scale, together with DontTriggerWhenParentScaleIsZero, keeps
            // shrunk silent. Two invisible messages on seen must yield only one event.
            parent.transform.localScale = Vector3.zero;
            var shrunk = Scenes.Object<SpriteRenderer>("Shrunk", parent.transform).gameObject.AddComponent<OutOfScreenEventTrigger>();
            shrunk.DontTriggerWhenParentScaleIsZero = true;
            var spark = EngineHost.CreatePrefab("Spark", root => root.AddComponent<ParticleSystem>());
            var pointer = Scenes.Object<PointerEventTrigger>("Button");
            pointer.PointerDownParticlePrefabs = new[] { spark };
            pointer.DestroyParticlesAfterSeconds = 1f;
            var instantiator = Scenes.Object<PrefabInstantiator>("Spawner");
            instantiator.transform.position = new Vector3(-2f, 3f, 0f);
            instantiator.DestroyAfterSeconds = 2f;
            var gone = new List<GameObject>();
            seen.OnOutOfScreen.AddListener(gone.Add);
            shrunk.OnOutOfScreen.AddListener(gone.Add);
            seen.gameObject.SendMessage("OnBecameInvisible");
            seen.gameObject.SendMessage("OnBecameVisible");
            shrunk.gameObject.SendMessage("OnBecameVisible");
            seen.gameObject.SendMessage("OnBecameInvisible");
            shrunk.gameObject.SendMessage("OnBecameInvisible");
            Assert.Equal(new[] { seen.gameObject }, gone);

            int downs = 0, clicks = 0;
            pointer.OnPointerDownEvent.AddListener(() => downs++);
            pointer.OnPointerClickEvent.AddListener(() => clicks++);
            // One press must raise both down and click, and spawn one particle system at the press
            // point with z = -5.
            PointerHost.Press(pointer.gameObject, Screen(2f, 1f));
            Assert.Equal((1, 1), (downs, clicks));
            var particles = Assert.Single(Object.FindObjectsOfType<ParticleSystem>());
            Near(new Vector2(2f, 1f), particles.transform.position);
            Assert.Equal(-5f, particles.transform.position.z);

            // The spawn is parented under the instantiator and placed at the instantiator's
            // position (-2, 3).
            instantiator.InstantiatePrefab(spark);
            var spawned = Object.FindObjectsOfType<ParticleSystem>().Single(p => p != particles);
            Assert.Equal(instantiator.transform, spawned.transform.parent);
            Near(new Vector2(-2f, 3f), spawned.transform.position);
            // At 1.1 s the pointer's particles, set to go after 1 s, are gone while the spawn, set
            // for 2 s, remains. Unity's overloaded == reports destroyed objects as null, which is
            // why the checks compare with null.
            EngineHost.Run(1.1f);
            Assert.True(particles == null);
            Assert.True(spawned != null);
            EngineHost.Run(1f);
            Assert.True(spawned == null);
        }
    }
}
