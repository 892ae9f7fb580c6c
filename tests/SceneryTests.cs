/*
 * Builds small test scenes out of scenery and utility components and checks how they behave over
 * simulated frames. Scene registers a builder that makes a main camera and the objects, loads it
 * and runs one frame. Hint and Pulse give each hint test the same pulse and a way to measure its
 * peak scale. The tests cover periodic hints, drifting clouds, the parallax background and smooth
 * follower, UI fitting and meters, frame and time callbacks with throttling, and a random idle
 * animator parameter.
 */
using System.Linq;
using Elnetec.Example;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Elnetec.Tests
{
    public class SceneryTests : Host
    {
        /// <summary>
        /// Set inside the scene builder, so tests that build a scene can read the camera after it
        /// loads.
        /// </summary>
        private static Camera camera;

        // Builds the objects as a scene with a main camera, so they wake with their fields set, and runs its first frame.
        private static void Scene(System.Action build)
        {
            EngineHost.RegisterScene("Test", () =>
            {
                camera = Scenes.MainCamera(new Vector3(0f, 0f, -10f));
                build();
            });
            SceneManager.LoadScene("Test");
            EngineHost.Step();
        }

        private static PeriodicHint Hint(string name)
        {
            var hint = Scenes.Object<PeriodicHint>(name);
            hint.gameObject.AddComponent<SpriteRenderer>();
            // A hint every 2 s, each lasting 0.5 s. The curve runs from 0 up to 1 at its midpoint
            // and back to 0, so with a delta of 0.5 the scale peaks near 1.5, a quarter second
            // into a pulse.
            hint.TimeBetweenHints = 2f;
            hint.ScaleHintDuration = 0.5f;
            hint.ScaleHintTargetDelta = new Vector3(0.5f, 0.5f, 0f);
            var pulse = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            hint.ScaleHintCurves = new VectorAnimationCurve(pulse, pulse, pulse);
            return hint;
        }

        // The largest x scale the object reaches over the given time.
        private static float Pulse(Component hint, float seconds)
        {
            // Runs frames until the given time has passed, keeping the largest x scale seen in any
            // frame.
            float largest = 0f, end = Time.time + seconds;
            EngineHost.RunUntil(() => { largest = Mathf.Max(largest, hint.transform.localScale.x); return Time.time >= end; });
            return largest;
        }

        [Fact]
        public void AHintPulsesUntilPressedAndLetsTheBodiesGo()
        {
            PeriodicHint hint = null;
            GameObject hand = null;
            Rigidbody2D product = null;
            Scene(() =>
            {
                hint = Hint("Basket");
                hint.DisableOnPointerDown = true;
                hint.SetRigidbodyStatic = true;
                hint.RigidBodiesParent = Scenes.Object("Products");
                product = Scenes.Object<Rigidbody2D>("Bottle", hint.RigidBodiesParent.transform);
                hand = Scenes.Object("Hand");
                hint.DisableAtStart = true;
                hint.DisableGameObjects = new[] { hand };
            });
            Assert.True(hand.activeSelf);
            // The product under RigidBodiesParent starts out static and the hand starts out
            // active.
            Assert.Equal(RigidbodyType2D.Static, product.bodyType);

            // The first pulse nearly reaches 1.5 and ends back at scale one. The next 1.8 s have
            // no pulse, and the following one comes within 0.3 s.
            Assert.True(Pulse(hint, 0.6f) > 1.45f);
            Assert.Equal(Vector3.one, hint.transform.localScale);
            Assert.True(Pulse(hint, 1.8f) < 1.01f);
            Assert.True(Pulse(hint, 0.3f) > 1.2f);

            // Pressing down resets the scale and turns off the hand right away. The product stays
            // static until about a quarter second later, then turns dynamic, and hinting stops for
            // good.
            PointerHost.Down(hint.gameObject, Vector2.zero);
            Assert.Equal(Vector3.one, hint.transform.localScale);
            Assert.False(hand.activeSelf);
            Assert.Equal(RigidbodyType2D.Static, product.bodyType);
            EngineHost.Run(0.25f);
            Assert.Equal(RigidbodyType2D.Dynamic, product.bodyType);
            Assert.True(Pulse(hint, 5f) < 1.01f);
        }

        [Fact]
        public void AHintHeldWhileDraggingComesBackOnRelease()
        {
            PeriodicHint hint = null;
            Rigidbody2D part = null;
            Scene(() =>
            {
                hint = Hint("Lever");
                hint.AutoStart = false;
                hint.DisableWhileDragging = true;
                hint.SetRigidbodyStatic = true;
                hint.RigidBodiesParent = Scenes.Object("Parts");
                part = Scenes.Object<Rigidbody2D>("Part", hint.RigidBodiesParent.transform);
            });
            // With AutoStart off, nothing pulses until StartHinting is called.
            Assert.True(Pulse(hint, 3f) < 1.01f);

            hint.StartHinting();
            Assert.True(Pulse(hint, 0.3f) > 1.2f);
            // While held, hinting is paused; after release a full pulse comes within half a
            // second.
            PointerHost.Down(hint.gameObject, Vector2.zero);
            Assert.True(Pulse(hint, 3f) < 1.01f);
            PointerHost.Up(hint.gameObject, Vector2.zero);
            Assert.True(Pulse(hint, 0.5f) > 1.4f);

            // A quick press and release: the restore left pending by the press is dropped.
            PointerHost.Down(hint.gameObject, Vector2.zero);
            EngineHost.Step();
            PointerHost.Up(hint.gameObject, Vector2.zero);
            EngineHost.Run(0.3f);
            Assert.Equal(RigidbodyType2D.Static, part.bodyType);
        }

        [Fact]
        public void ACloudDriftsAndRespawnsAtTheResetEdge()
        {
            Cloud cloud = null;
            Scene(() =>
            {
                cloud = Scenes.Object<Cloud>("Cloud");
                // The cloud drifts towards lower x and comes back at PositionLimitX. The loop
                // fails if x ever rises to anything other than 10, and it ends on the frame the
                // cloud reappears.
                cloud.PositionLimitX = 10f;
                cloud.PositionResetX = -10f;
                cloud.Speed = new RandomFloat(5f, 8f);
                cloud.Scale = new RandomFloat(1f, 2f);
                cloud.PositionY = new RandomFloat(3f, 5f);
            });
            float last = cloud.transform.localPosition.x;
            Assert.InRange(last, -10f, 10f);
            Assert.True(EngineHost.RunUntil(() =>
            {
                var x = cloud.transform.localPosition.x;
                Assert.True(x <= last || x == 10f, "moved right from " + last + " to " + x);
                bool respawned = x > last;
                last = x;
                return respawned;
            }, 10f));

            var p = cloud.transform.localPosition;
            Assert.Equal(10f, p.x);
            // On reappearing, the cloud picks a new height and scale from its ranges.
            Assert.InRange(p.y, 3f, 5f);
            Assert.InRange(cloud.transform.localScale.x, 1f, 2f);
            EngineHost.Run(1f);
            // At a speed from 5 to 8 per second, one second moves it from 10 to somewhere between
            // 2 and 5.
            Assert.InRange(cloud.transform.localPosition.x, 2f, 5f);
        }

        [Fact]
        public void TheBackgroundFollowsTheCameraAndAFollowerItsTarget()
        {
            ParallaxBackground background = null;
            SmoothFollow follower = null;
            Scene(() =>
            {
                background = Scenes.Object<ParallaxBackground>("Background");
                background.transform.position = new Vector3(0f, 0f, 5f);
                background.MainCamera = camera;
                background.CameraMaxX = 20f;
                background.CameraMaxY = 10f;
                background.MinX = -2f;
                background.MaxX = 2f;
                background.MinY = 1f;
                background.MaxY = 3f;
                follower = Scenes.Object<SmoothFollow>("Follower");
                follower.transform.position = new Vector3(-1f, -1f, -3f);
                follower.Target = Scenes.Object("Target").transform;
                follower.Target.position = new Vector3(4f, 2f, 7f);
                follower.Offset = new Vector3(0f, 1f, 0f);
            });

            camera.transform.position = new Vector3(5f, 20f, -10f);
            EngineHost.Run(2f);
            // The expected background position matches a quarter of the way from MinX -2 to MaxX 2
            // for a camera x of 5 out of 20, giving -1. A camera y of 20 is past CameraMaxY 10, so
            // y stops at MaxY 3, and z stays 5.
            Assert.Equal(new Vector3(-1f, 3f, 5f), background.transform.position);
            // The follower reaches the target plus its offset in x and y, (4, 3), while keeping
            // its own z of -3.
            Assert.True(Vector3.Distance(new Vector3(4f, 3f, -3f), follower.transform.position) < 0.01f);

            follower.Target.gameObject.SetActive(false);
            EngineHost.Run(2f);
            // With the target inactive, the follower goes back to its starting position.
            Assert.True(Vector3.Distance(new Vector3(-1f, -1f, -3f), follower.transform.position) < 0.01f);
        }

        [Fact]
        public void UIHelpersFitMeasureAndShowProgress()
        {
            var parent = new GameObject("Frame", typeof(RectTransform));
            ((RectTransform)parent.transform).sizeDelta = new Vector2(300f, 200f);
            var wide = Scenes.UI<ZendaTra.Scaler>("Wide", parent.transform);
            ((RectTransform)wide.transform).sizeDelta = new Vector2(400f, 100f);
            var small = Scenes.UI<ZendaTra.Scaler>("Small", parent.transform);
            ((RectTransform)small.transform).sizeDelta = new Vector2(100f, 100f);
            small.maxHeight = 0.25f;
            var meter = Scenes.UI<FrameRateMeter>("Meter", parent.transform);
            meter.Text = meter.gameObject.AddComponent<Text>();
            var bar = Scenes.UI<RectTransformWidthProgress>("Bar", parent.transform);

            // After 29 frames the meter still shows nothing; the 30th frame, lasting 0.05 s,
            // brings the first text.
            for (int i = 0; i < 29; i++)
                EngineHost.Step();
            Assert.Equal(string.Empty, meter.Text.text);
            EngineHost.Step(0.05f);
            var lines = meter.Text.text.Split('\n');
            Assert.Equal(new[] { "56 fps", "---", "17 ms" }, lines.Take(3));
            // Two header lines plus one line per frame for 30 frames make 32 lines, and the last
            // one is the 50 ms frame.
            Assert.Equal(32, lines.Length);
            Assert.Equal("50 ms", lines.Last());

            // A width of 400 in a 300-wide frame scales by 0.75. A maxHeight of 0.25 on a 200-high
            // frame allows 50 of the small box's 100, so it scales by 0.5.
            Assert.Equal(new Vector3(0.75f, 0.75f, 1f), wide.transform.localScale);
            Assert.Equal(new Vector3(0.5f, 0.5f, 1f), small.transform.localScale);

            bar.Progress = 0.25f;
            // A progress of 0.25 gives a width of 25 and a progress of 2 stops at 100, so the bar
            // is clamped at full.
            Assert.Equal(25f, ((RectTransform)bar.transform).rect.width);
            bar.Progress = 2f;
            Assert.Equal(100f, ((RectTransform)bar.transform).rect.width);
        }

        [Fact]
        public void TimingHelpersWaitThrottleAndStopWithTheirObject()
        {
            var mover = Scenes.Object<AnimatedCustomComponent>("Mover");
            var curve = new CurveAndDuration(AnimationCurve.Linear(0f, 0f, 1f, 1f), 0.5f);
            int done = 0, calls = 0;
            mover.AnimateLocalPosition(new Vector3(2f, 0f, 0f), curve, () => done++);
            mover.CallAfterFrames(3, () => calls += 10);
            mover.CallNextFrame(() => calls++);
            mover.CallAtEndOfFrame(() => calls += 100);
            Assert.Equal(0, calls);
            EngineHost.Step();
            // The next-frame and end-of-frame callbacks both run during the first step, making
            // 101. The three-frame callback adds 10 after the third step, making 111.
            Assert.Equal(101, calls);
            EngineHost.Step();
            EngineHost.Step();
            Assert.Equal(111, calls);
            EngineHost.Run(0.5f);
            Assert.Equal((1, new Vector3(2f, 0f, 0f)), (done, mover.transform.localPosition));

            mover.AnimateLocalPosition(Vector3.zero, curve, () => done++);
            mover.CallAfter(0.1f, () => calls++);
            // Deactivating the object stops its running animation and pending callbacks, and while
            // inactive both Call helpers return null. After reactivation and a second, neither
            // count has moved.
            mover.gameObject.SetActive(false);
            Assert.Null(mover.CallAfter(0f, () => calls++));
            Assert.Null(mover.CallAfterFrames(0, () => calls++));
            mover.gameObject.SetActive(true);
            EngineHost.Run(1f);
            Assert.Equal((1, 111), (done, calls));

            var throttle = new ThrottledAction { MinPeriod = 1f };
            int runs = 0;
            // Ninety frames of calls with a minimum period of one second allow only two runs.
            for (int i = 0; i < 90; i++)
            {
                throttle.Execute(() => runs++);
                EngineHost.Step();
            }
            Assert.Equal(2, runs);
        }

        [Fact]
        public void AnIdleParameterChangesAtMostOncePerDelay()
        {
            var animator = Scenes.Object<Animator>("Banja");
            var idle = ScriptableObject.CreateInstance<RandomFloatParameter>();
            idle.Min = 2f;
            idle.Max = 3f;
            animator.Behaviours.Add(idle);
            // Entering Idle sets idleIndex to a random value from 2 to 3. Entering again 4.9 s
            // later leaves it alone, while 5.1 s after the first change it changes again.
            animator.EnterState("Idle");
            Assert.InRange(animator.GetFloat("idleIndex"), 2f, 3f);
            animator.SetFloat("idleIndex", 0f);
            EngineHost.Run(4.9f);
            animator.EnterState("Idle");
            Assert.Equal(0f, animator.GetFloat("idleIndex"));
            EngineHost.Run(0.2f);
            animator.EnterState("Idle");
            Assert.InRange(animator.GetFloat("idleIndex"), 2f, 3f);
        }
    }
}
