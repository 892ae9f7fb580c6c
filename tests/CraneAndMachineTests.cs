/*
 * Plays the feeding round through PointerHost and EngineHost up to the crane, then checks the
 * crane's drag limits, lifting a bin to the roof, emptying it down the chute into the machine
 * scene, and the machine's buttons, music, dancing characters, lever and parts. Helpers find the
 * live objects on each use, order the bins left to right, and turn world points into screen points
 * through the main camera. Waits run on game time, each bounded by RunUntil.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Elnetec.Tests
{
    public class CraneAndMachineTests : Host
    {
        /// <summary>
        /// Looked up afresh on each read, so it follows whatever FeedingManager the current scenes
        /// hold.
        /// </summary>
        internal static FeedingManager Feeding
        {
            get { return Object.FindObjectOfType<FeedingManager>(); }
        }

        internal static FactoryController Factory
        {
            get { return Object.FindObjectOfType<FactoryController>(); }
        }

        private static TrashBin[] Bins
        {
            // Badge book bins are left out; the rest are sorted left to right, so index 0 is the
            // leftmost.
            get { return Object.FindObjectsOfType<TrashBin>().Where(b => !b.BadgeBookMode).OrderBy(b => b.transform.position.x).ToArray(); }
        }

        internal static Vector3 CameraAt(CameraPosition.Screen screen)
        {
            return Object.FindObjectsOfType<CameraPosition>().First(p => p.ForScreen == screen).transform.position;
        }

        internal static bool CameraIsAt(CameraPosition.Screen screen)
        {
            return Vector3.Distance(Camera.main.transform.position, CameraAt(screen)) < 0.01f;
        }

        internal static Vector2 Screen(Vector3 world)
        {
            // Keeps the x and y of the screen point; the conversion from Vector3 to Vector2 drops
            // the depth.
            return Camera.main.WorldToScreenPoint(world);
        }

        /// <summary>
        /// Touches the object where it is, moves the finger to a world point's screen point over some frames, and lets go.
        /// </summary>
        private static void Drag(GameObject target, Vector3 to, float seconds = 0.6f)
        {
            // PointerHost hands every event to target itself, whatever the position, so only the
            // positions steer the drag.
            PointerHost.Down(target, Screen(target.transform.position));
            float end = Time.time + seconds;
            // Loops on game time, one Step at a time, so the number of drag events depends on the
            // step length.
            while (Time.time < end)
            {
                PointerHost.Drag(target, Screen(to));
                EngineHost.Step();
            }
            PointerHost.Up(target, Screen(to));
        }

        /// <summary>
        /// Starts the game, presses play, and feeds each product to its bin until the crane appears.
        /// </summary>
        private static void PlayRoundUntilTheCraneAppears()
        {
            StartGame();
            var play = IntroManager.Instance.PlayButton.gameObject;
            Assert.True(EngineHost.RunUntil(() =>
            {
                PointerHost.Click(play, Vector2.zero);
                return !IntroManager.Instance.IsIntro;
            }));
            bool appeared = false;
            Feeding.OnCraneAppeared.AddListener(() => appeared = true);
            // At most five products are fed; if the crane is still missing, the sixth pass fails
            // the test.
            for (int fed = 0; !appeared; fed++)
            {
                Assert.True(fed < 5, "the crane did not appear");
                UsedProduct product = null;
                // Waits until a product is on screen and draggable, keeping it for the drag below.
                Assert.True(EngineHost.RunUntil(() => (product = Object.FindObjectOfType<UsedProduct>()) != null && product.CanDrag));
                var bin = Bins.First(b => b.Type == product.Type);
                Drag(product.gameObject, bin.Mouth.position - (Vector3)product.Offset);
                EngineHost.Run(1f);
            }
        }

        /// <summary>
        /// Plays the round, drops the crane on the bin of the type, taps it above the roof and runs until the machine is shown.
        /// </summary>
        internal static void ReachTheMachine(ProductType type)
        {
            PlayRoundUntilTheCraneAppears();
            var bin = Bins.First(b => b.Type == type);
            Drag(Feeding.Crane.gameObject, bin.CollectionPointWorldPosition);
            // The crane top turning static marks arrival above the roof; the tap comes only after.
            Assert.True(EngineHost.RunUntil(() => Feeding.CraneTop.bodyType == RigidbodyType2D.Static, 10f));
            PointerHost.Down(bin.gameObject, Screen(bin.transform.position));
            Assert.True(EngineHost.RunUntil(() => Factory.IsVisible && !Feeding.CraneControlBanja.activeSelf, 10f));
        }

        private static void LoadMachine(ProductType type)
        {
            bool loaded = false;
            MachineManager.Instance.LoadMachine(type, () => loaded = true);
            Assert.True(EngineHost.RunUntil(() => loaded, 5f));
        }

        [Fact]
        public void ACraneDropNearABinLiftsItToTheRoofAndTheChuteLeadsToTheMachine()
        {
            PlayRoundUntilTheCraneAppears();
            var feeding = Feeding;
            var bin = Bins[0];
            var type = bin.Type;
            Drag(feeding.Crane.gameObject, bin.CollectionPointWorldPosition);

            Assert.True(EngineHost.RunUntil(() => bin.transform.parent == feeding.Crane.transform, 5f));
            Assert.False(Object.FindObjectOfType<UsedProduct>().CanDrag);
            Assert.True(EngineHost.RunUntil(() => CameraIsAt(CameraPosition.Screen.Roof), 10f));
            // Equal to one decimal: the lift raises the collection point to LiftingTargetY.
            Assert.Equal(bin.LiftingTargetY, bin.CollectionPointWorldPosition.y, 1);
            Assert.True(EngineHost.RunUntil(() => feeding.CraneTop.bodyType == RigidbodyType2D.Static, 5f));
            Assert.Equal(feeding.CraneTopTarget.position.x, feeding.CraneTop.position.x, 2);
            // The crane top stops at its target's x, turned to -90 degrees.
            Assert.Equal(-90f, feeding.CraneTop.rotation, 1);

            // A touch on the lifted bin empties it into the chute.
            PointerHost.Down(bin.gameObject, Screen(bin.transform.position));
            var chute = Object.FindObjectOfType<FactoryChute>();
            Assert.True(EngineHost.RunUntil(() => chute.FlyingProductContainer.transform.childCount >= 3, 5f));
            // Every flying product uses the sprite of one of this type's configs.
            var sprites = ProductConfig.Instance.GetConfigs(new[] { type }, true).Select(c => c.Sprite).ToList();
            Assert.All(chute.FlyingProductContainer.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Contains(r.sprite, sprites));
            // Unity's == reports a destroyed object as null, so this waits for the emptied bin to
            // be destroyed.
            Assert.True(EngineHost.RunUntil(() => bin == null, 5f));
            Assert.True(CameraIsAt(CameraPosition.Screen.Machine));
            Assert.True(feeding.Crane.AllowDragging);
            Assert.True(SceneManager.GetSceneByName("Machine" + type).isLoaded);

            var factory = Factory;
            Assert.True(EngineHost.RunUntil(() => factory.IsVisible, 5f));
            // The type's own playlist arrives a frame after the factory shows.
            EngineHost.Step();
            Assert.Equal("Machine" + type, factory.Playlist.CurrentPlaylist.playlistName);
            var character = Object.FindObjectOfType<MachineCharacter>();
            PointerHost.Click(factory.GetComponentsInChildren<Button>()[0].gameObject, Vector2.zero);
            Assert.Equal("Drums", factory.Playlist.CurrentClipName);
            // A button press makes the character grow past 1.05 in x scale within a second.
            Assert.True(EngineHost.RunUntil(() => character.transform.localScale.x > 1.05f, 1f));
            Assert.DoesNotContain(EngineHost.Messages, m => m.Key == "Exception");
        }

        [Fact]
        public void TheCraneFollowsTheFingerWithinTheLimitsAndADropFartherThanMaxDistanceForCollectionLiftsNothing()
        {
            PlayRoundUntilTheCraneAppears();
            var feeding = Feeding;
            var bins = Bins;
            // A point between the first two bins, 3 units up, farther from every collection point
            // than MaxDistanceForCollection plus a 0.3 margin.
            var point = (bins[0].CollectionPointWorldPosition + bins[1].CollectionPointWorldPosition) / 2f + new Vector2(0f, 3f);
            Assert.True(bins.All(b => Vector2.Distance(b.CollectionPointWorldPosition, point) > feeding.MaxDistanceForCollection + 0.3f));
            var crane = feeding.Crane;
            PointerHost.Down(crane.gameObject, Screen(crane.transform.position));
            for (int i = 0; i < 40; i++)
            {
                // Forty frames aiming at y = 20 push past the top; the anchor stops at the world
                // height of viewport y MaxViewportY.
                PointerHost.Drag(crane.gameObject, Screen(new Vector3(point.x, 20f, 0f)));
                EngineHost.Step();
            }
            Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(0f, crane.MaxViewportY, 0f)).y, crane.AnchorWorldPosition.y, 1);
            Assert.Single(crane.Lights, l => l.activeSelf);
            for (int i = 0; i < 40; i++)
            {
                PointerHost.Drag(crane.gameObject, Screen(point));
                EngineHost.Step();
            }
            PointerHost.Up(crane.gameObject, Screen(point));
            // Released, the anchor sits within 0.05 of the point and every light is off.
            Assert.True(Vector2.Distance(point, crane.AnchorWorldPosition) < 0.05f);
            Assert.All(crane.Lights, l => Assert.False(l.activeSelf));
            // Waits a second past WaitBeforeLifting, long enough for a lift to have started if one
            // were coming.
            EngineHost.Run(feeding.WaitBeforeLifting + 1f);

            // Nothing was picked up: no bin hangs on the crane, the controls are hidden and the
            // camera stays on the garbage screen.
            Assert.All(bins, b => Assert.NotEqual(feeding.Crane.transform, b.transform.parent));
            Assert.False(feeding.CraneControlBanja.activeSelf);
            Assert.True(CameraIsAt(CameraPosition.Screen.Garbage));
            Assert.True(feeding.Crane.AllowDragging);

            // Disabled mid-drag, the crane lets its joint go; with no lights, a drag still starts.
            var joint = crane.GetComponent<FixedJoint2D>();
            PointerHost.Down(crane.gameObject, Screen(crane.transform.position));
            EngineHost.Run(0.1f);
            Assert.True(joint.enabled);
            crane.enabled = false;
            // Disabling the component turns the joint off at once, in the same frame.
            Assert.False(joint.enabled);
            crane.enabled = true;
            crane.Lights = new GameObject[0];
            // The press runs on a worker thread and is given ten seconds, so the test fails,
            // rather than hangs, if it never returns.
            Assert.True(System.Threading.Tasks.Task.Run(() => PointerHost.Down(crane.gameObject, Screen(crane.transform.position))).Wait(10000));
        }

        [Fact]
        public void WhileABinIsLiftedTheCraneIsNotDraggedAgainAndTheRoofWaitTimesOut()
        {
            PlayRoundUntilTheCraneAppears();
            var feeding = Feeding;
            var bins = Bins;
            int attached = 0, emptied = 0;
            feeding.OnCraneAttached.AddListener(() => attached++);
            feeding.OnTrashBinIsEmptied.AddListener(() => emptied++);
            // The second drag follows at once; it must neither move the crane off bin 0 nor attach
            // bin 2.
            Drag(feeding.Crane.gameObject, bins[0].CollectionPointWorldPosition);
            Drag(feeding.Crane.gameObject, bins[2].CollectionPointWorldPosition);

            Assert.True(EngineHost.RunUntil(() => feeding.CraneTop.bodyType == RigidbodyType2D.Static, 15f));
            Assert.Equal(1, attached);
            Assert.Equal(feeding.Crane.transform, bins[0].transform.parent);
            Assert.NotEqual(feeding.Crane.transform, bins[2].transform.parent);
            // Without any tap, the bin is emptied once the roof wait runs out.
            float arrived = Time.time;
            Assert.True(EngineHost.RunUntil(() => emptied > 0, 15f));
            // Compared after rounding both to one decimal: a 3 s timeout accepts an elapsed 3.04 s
            // but not 3.06 s.
            Assert.Equal(feeding.WaitAboveRoofTimeout, Time.time - arrived, 1);
            Assert.True(EngineHost.RunUntil(() => CameraIsAt(CameraPosition.Screen.Machine) && bins[0] == null, 10f));
            Assert.Equal(1, emptied);
        }

        [Fact]
        public void ALoadedMachinePlaysTheButtonsClipAndTheCharactersDanceUntilReleased()
        {
            StartGame();
            LoadMachine(ProductType.Paper);
            Assert.True(SceneManager.GetSceneByName("MachinePaper").isLoaded);
            // The extension cord belongs to the combustible machine only, so the paper machine has
            // none.
            Assert.Null(Object.FindObjectOfType<ExtensionCord>());
            var instruments = MachineManager.Instance.Instruments;
            var hidden = instruments.localPosition;
            Assert.False(instruments.gameObject.activeSelf);
            Assert.Equal(MachineManager.Instance.InstrumentsHiddenY, hidden.y);

            MachineManager.Instance.ShowInstruments();
            EngineHost.Run(1f);
            // A second after ShowInstruments they have risen to y = 16.
            Assert.Equal(new Vector3(0f, 16f, 0f), instruments.localPosition);
            var factory = Factory;
            factory.Show(false, MachineManager.Instance.GetMachineNameForType(ProductType.Paper));
            // Show sets the shared Machine playlist at once and the paper machine's own one a
            // frame later.
            Assert.Equal("Machine", factory.Playlist.CurrentPlaylist.playlistName);
            EngineHost.Step();
            Assert.Equal("MachinePaper", factory.Playlist.CurrentPlaylist.playlistName);
            EngineHost.Run(1f);
            Assert.Equal(factory.OnScreenPosition, factory.GetComponent<RectTransform>().anchoredPosition);

            var character = Object.FindObjectOfType<MachineCharacter>();
            var button = factory.GetComponentsInChildren<Button>()[1].gameObject;
            PointerHost.Click(button, Vector2.zero);
            Assert.Equal("Bass", factory.Playlist.CurrentClipName);
            // The character is dancing within a second, and still after one more second, so the
            // dance repeats while the button stays on.
            Assert.True(EngineHost.RunUntil(() => character.transform.localScale.x > 1.05f, 1f));
            EngineHost.Run(1f);
            Assert.True(EngineHost.RunUntil(() => character.transform.localScale.x > 1.05f, 1f));

            // A second click releases the button: the clip stops and, a second later, the
            // character no longer grows past 1.01.
            PointerHost.Click(button, Vector2.zero);
            Assert.Null(factory.Playlist.CurrentClipName);
            EngineHost.Run(1f);
            Assert.False(EngineHost.RunUntil(() => character.transform.localScale.x > 1.01f, 1f));

            // Pressed again before the stopped dance's last move ends: the dance goes on.
            PointerHost.Click(button, Vector2.zero);
            PointerHost.Click(button, Vector2.zero);
            PointerHost.Click(button, Vector2.zero);
            EngineHost.Run(1f);
            Assert.True(EngineHost.RunUntil(() => character.transform.localScale.x > 1.05f, 1f));
        }

        [Fact]
        public void ReleasingAButtonThatIsNotActiveStopsTheDanceButNotTheMusic()
        {
            StartGame();
            LoadMachine(ProductType.Glass);
            var factory = Factory;
            factory.Show(true, "MachineGlass");
            EngineHost.Step();
            var buttons = factory.GetComponentsInChildren<Button>().Select(b => b.gameObject).ToArray();
            var character = Object.FindObjectOfType<MachineCharacter>();
            // Button 0 is pressed, then button 2 takes over the music; pressing button 0 again
            // releases a button that no longer plays.
            PointerHost.Click(buttons[0], Vector2.zero);
            PointerHost.Click(buttons[2], Vector2.zero);
            PointerHost.Click(buttons[0], Vector2.zero);

            Assert.Equal("Melody", factory.Playlist.CurrentClipName);
            EngineHost.Run(1f);
            // The Melody keeps playing, yet the character stops dancing.
            Assert.False(EngineHost.RunUntil(() => character.transform.localScale.x > 1.01f, 1f));
        }

        [Fact]
        public void AnUnmappedTypeLogsAndStillCompletesTheCordShowsOnlyForCombustibleAndASecondUnloadOnlyLogs()
        {
            StartGame();
            int scenes = SceneManager.sceneCount;
            bool completed = false;
            // Coins has no machine scene, so the callback runs at once, inside the call, with two
            // errors logged and no scene added.
            MachineManager.Instance.LoadMachine(ProductType.Coins, () => completed = true);
            Assert.True(completed);
            Assert.True(Logged("Error", "Unable to find scene name for product type: Coins"));
            Assert.True(Logged("Error", "Unable to load machine"));
            EngineHost.Run(0.5f);
            Assert.Equal(scenes, SceneManager.sceneCount);

            LoadMachine(ProductType.Combustible);
            Assert.NotNull(Object.FindObjectOfType<ExtensionCord>());
            completed = false;
            // The first unload completes within five seconds; the second finds nothing loaded,
            // calls back at once and logs an error.
            MachineManager.Instance.UnloadCurrentMachine(() => completed = true);
            Assert.True(EngineHost.RunUntil(() => completed, 5f));
            Assert.False(SceneManager.GetSceneByName("MachineCombustible").isLoaded);
            completed = false;
            MachineManager.Instance.UnloadCurrentMachine(() => completed = true);
            Assert.True(completed);
            Assert.True(Logged("Error", "Unable to unload machine"));
        }

        [Fact]
        public void TheLeverFiresOncePastDownAngleAndItsPartsStartTheirExternalsOneLevelDeep()
        {
            StartGame();
            LoadMachine(ProductType.Glass);
            var lever = Object.FindObjectOfType<Lever>();
            var body = lever.GetComponent<Rigidbody2D>();
            var pipe = Object.FindObjectOfType<MachinePartPipe>();
            var sparks = Object.FindObjectOfType<MachinePartSparkable>();
            var grid = Object.FindObjectOfType<MachinePartGrid>();
            var wheel = Object.FindObjectOfType<MachinePartSpinnable>();
            int downs = 0, ups = 0;
            lever.OnLeverDown.AddListener(() => downs++);
            lever.OnLeverUp.AddListener(() => ups++);
            // The wheel's idle speed, measured before the lever moves, is the reference for its
            // faster spin.
            float idleTurn = Turn(wheel.transform);

            // Setting the body's rotation tilts the lever; -100 is not yet past the down angle,
            // -115 is.
            body.rotation = -100f;
            EngineHost.Run(0.2f);
            Assert.Equal(0, downs);
            body.rotation = -115f;
            EngineHost.Run(0.1f);
            Assert.Equal(1, downs);
            // Past the down angle the wheel turns over twice as fast, the pipe plays sound and
            // particles, and the sparks get a sprite, while the grid stays silent and dark.
            Assert.True(Turn(wheel.transform) > 2f * idleTurn);
            Assert.True(pipe.GetComponent<AudioSource>().isPlaying);
            Assert.True(pipe.Particles.isPlaying);
            Assert.True(EngineHost.RunUntil(() => sparks.SparkRenderer.sprite != null, 1f));
            Assert.False(grid.GetComponent<AudioSource>().isPlaying);
            Assert.All(grid.GridObjectsOn, o => Assert.False(o.activeSelf));

            body.rotation = -90f;
            EngineHost.Run(0.5f);
            Assert.Equal(1, downs);
            Assert.Equal(0, ups);
            // At -65 the lever comes up; over three seconds the grid lights its objects one at a
            // time.
            body.rotation = -65f;
            var lit = new System.Collections.Generic.List<GameObject>();
            float end = Time.time + 3f;
            while (Time.time < end)
            {
                EngineHost.Step();
                var on = grid.GridObjectsOn.Where(o => o.activeSelf).ToList();
                Assert.True(on.Count <= 1);
                // A lit object is recorded only when it differs from the last one, so a light held
                // for many frames counts once; an object lit again later is recorded twice and
                // fails the name comparison.
                if (on.Count == 1 && (lit.Count == 0 || lit.Last() != on[0]))
                    lit.Add(on[0]);
            }
            Assert.Equal(1, ups);
            Assert.False(pipe.Particles.isPlaying);
            Assert.Null(sparks.SparkRenderer.sprite);
            Assert.Equal(grid.GridObjectsOn.OrderBy(o => o.name), lit.OrderBy(o => o.name));

            var lamp = Object.FindObjectOfType<MachinePartSwitchable>().GetComponent<SpriteRenderer>();
            var off = lamp.sprite;
            var lampSwitch = Object.FindObjectsOfType<PointerEventTrigger>().First(t => t.name == "LampSwitch").gameObject;
            // Each press on the lamp switch flips the lamp sprite, first to lamp_on, then back to
            // the sprite it had.
            PointerHost.Down(lampSwitch, Vector2.zero);
            Assert.Equal("lamp_on", lamp.sprite.name);
            PointerHost.Down(lampSwitch, Vector2.zero);
            Assert.Equal(off, lamp.sprite);
        }

        /// <summary>
        /// Degrees the transform turns about z in 0.2 s.
        /// </summary>
        private static float Turn(Transform transform)
        {
            // Sums the absolute frame-by-frame change of the z angle over 12 frames.
            float total = 0f, last = transform.localEulerAngles.z;
            for (int i = 0; i < 12; i++)
            {
                EngineHost.Step();
                // DeltaAngle takes the short way round, so a step from 359 to 1 degree adds 2, not
                // 358.
                total += Mathf.Abs(Mathf.DeltaAngle(last, transform.localEulerAngles.z));
                last = transform.localEulerAngles.z;
            }
            return total;
        }
    }
}
