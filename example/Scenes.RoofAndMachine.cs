/*
 * Builds the roof, machine and picnic parts of the main scene, and registers one machine scene per
 * product type. BuildRoofAndMachine places camera spots for four screens, completes the crane the
 * garbage part made, and creates the chute, machine manager, playlist, music panel and machine
 * pop-in prefab. It then runs BuildNewProductAndPicnic before handing everything to the feeding
 * component and wiring events between them. A single name derived from the product type links the
 * registered scene, the manager's table and a playlist.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Elnetec;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Example
{
    /// <summary>
    /// The roof, machine and picnic screens of "Main" (crane, chute, camera positions, machine manager, music panel,
    /// new product and picnic), and the machine scenes that MachineManager loads additively, one per product type.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// These names are shared by the music panel, which gets one toggle button per name, and by
        /// every machine playlist, which gets all of them as clips.
        /// </summary>
        public static readonly string[] MachineClips = { "Drums", "Bass", "Melody" };

        /// <summary>
        /// This one name is used for scene registration, for MachineManager's lookup table and for
        /// playlist names, so all three match. A type whose name is X gives "MachineX".
        /// </summary>
        public static string MachineSceneName(ProductType type)
        {
            return "Machine" + type;
        }

        static partial void RegisterMachineScenes()
        {
            foreach (var type in ProductConfig.AllTypes)
            {
                // The lambda captures a per-iteration copy, so each registered builder keeps its
                // own product type.
                var machineType = type;
                EngineHost.RegisterScene(MachineSceneName(machineType), () => Machine(machineType));
            }
        }

        /// <summary>
        /// Every timed move built here uses the same 0-to-1 ease-in-out curve; only the duration
        /// differs.
        /// </summary>
        private static CurveAndDuration Ease(float seconds)
        {
            return new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), seconds);
        }

        /// <summary>
        /// Creates a named child, gives it a Sprite built from the same name, and places it at the
        /// local position. For example, Art("Lever", root, (-6,0,0)) yields a "Lever" object six
        /// units left of root.
        /// </summary>
        private static SpriteRenderer Art(string name, Transform parent, Vector3 localPosition)
        {
            var renderer = Object<SpriteRenderer>(name, parent);
            renderer.sprite = new Sprite(name);
            renderer.transform.localPosition = localPosition;
            return renderer;
        }

        /// <summary>
        /// A machine scene: the characters, a lever wired to its parts, a switch, the mouth and the extension cord.
        /// </summary>
        public static void Machine(ProductType type)
        {
            var root = Object("Machine (" + type + ")");
            // y = 20 matches the Machine camera position (0, 20, -10) set in BuildRoofAndMachine,
            // so the machine lies in that screen's view.
            root.transform.position = new Vector3(0f, 20f, 0f);

            var characters = Object<MachineCharacterController>("MachineCharacters", root.transform);
            // The curve rises from 0 to 1 at its midpoint and falls back to 0 at the end.
            characters.DanceScaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            characters.DanceTargetScale = new Vector3(1.1f, 0.9f, 1f);
            characters.MusicBPM = 115f;
            for (int i = 0; i < 2; i++)
            {
                // The two characters sit at x = -4 and x = -1 (start -4, step 3), both at y = -2.
                // Only the second one flips its dance direction.
                var character = Art("MachineCharacter" + i, characters.transform, new Vector3(-4f + 3f * i, -2f, 0f)).gameObject.AddComponent<MachineCharacter>();
                character.EyelidsRenderer = Art("Eyelids", character.transform, Vector3.zero);
                character.FlipDanceDirection = i == 1;
            }

            var spinnable = Art("Wheel", root.transform, new Vector3(3f, 2f, 0f)).gameObject.AddComponent<MachinePartSpinnable>();
            spinnable.IdleOnStart = true;
            spinnable.SoundName = "MachineWheel";
            spinnable.Piston = Art("Piston", spinnable.transform, new Vector3(0f, 1f, 0f)).transform;
            // Unlike the other ease curves, this one runs from 1 down to 0, over one second.
            spinnable.ActiveCurveAndDuration = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 1f, 1f, 0f), 1f);

            var pipe = Art("Pipe", root.transform, new Vector3(-2f, 2f, 0f)).gameObject.AddComponent<MachinePartPipe>();
            pipe.SoundClip = new AudioClip("pipe_steam", 2f);
            pipe.Particles = Object<ParticleSystem>("Steam", pipe.transform);

            var sparkable = Art("Sparks", root.transform, new Vector3(0f, 3f, 0f)).gameObject.AddComponent<MachinePartSparkable>();
            sparkable.SoundClip = new AudioClip("sparks", 1f);
            sparkable.SparkRenderer = Art("Spark", sparkable.transform, Vector3.zero);
            sparkable.SparkSprites = new List<Sprite> { new Sprite("spark_a"), new Sprite("spark_b") };

            var grid = Object<MachinePartGrid>("Grid", root.transform);
            grid.transform.localPosition = new Vector3(5f, -1f, 0f);
            grid.SoundClip = new AudioClip("grid_note", 0.5f);
            grid.AvailablePitchValues = new List<float> { 1f, 1.25f, 1.5f };
            for (int i = 0; i < 4; i++)
            {
                // The four lights form a 2×2 block. i % 2 gives x = 0 or 1, and integer i / 2
                // gives y = 0 or 1, so i = 3 lands at (1, 1). Each starts inactive and is added to
                // GridObjectsOn.
                var light = Art("GridLight" + i, grid.transform, new Vector3(i % 2, i / 2, 0f)).gameObject;
                light.SetActive(false);
                grid.GridObjectsOn.Add(light);
            }

            // The pipe relays to the sparks, the sparks to the grid: a pull reaches one level deep.
            pipe.ExternalTriggers = new MachinePart[] { sparkable };
            sparkable.ExternalTriggers = new MachinePart[] { grid };

            var lever = Art("Lever", root.transform, new Vector3(-6f, 0f, 0f)).gameObject.AddComponent<Lever>();
            // The lever starts turned -60° about z. The Rigidbody2D added next has gravity
            // switched off.
            lever.transform.rotation = Quaternion.Euler(0f, 0f, -60f);
            lever.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            lever.LeverClickSound = "LeverClick";
            // Pushing the lever down starts the pipe and the wheel. Letting it up stops the pipe
            // and starts the grid. No lever listener calls the sparks directly; they are listed
            // only in the pipe's ExternalTriggers.
            lever.OnLeverDown.AddListener(() => pipe.StartActive());
            lever.OnLeverDown.AddListener(() => spinnable.StartActive());
            lever.OnLeverUp.AddListener(() => pipe.StopActive());
            lever.OnLeverUp.AddListener(() => grid.StartActive());

            var switchable = Art("Lamp", root.transform, new Vector3(6f, 3f, 0f)).gameObject.AddComponent<MachinePartSwitchable>();
            switchable.SpriteOn = new Sprite("lamp_on");
            switchable.SoundName = "Switch";
            var lampSwitch = Art("LampSwitch", root.transform, new Vector3(6f, 1f, 0f)).gameObject.AddComponent<PointerEventTrigger>();
            lampSwitch.gameObject.AddComponent<BoxCollider2D>();
            // A pointer press on the switch object calls TriggerSwitch on the lamp part. The
            // BoxCollider2D above gives the switch an area that pointer events can hit.
            lampSwitch.OnPointerDownEvent.AddListener(switchable.TriggerSwitch);

            Art("Mouth", root.transform, new Vector3(2f, -1f, 0f)).gameObject.AddComponent<MachineMouth>();

            var cord = Object<ExtensionCord>("ExtensionCord", root.transform);
            cord.transform.localPosition = new Vector3(-7f, -3f, 0f);
            cord.Hole = Art("Hole", cord.transform, Vector3.zero);
            cord.Closed = Art("Closed", cord.transform, Vector3.zero);
            cord.Open = Art("Open", cord.transform, Vector3.zero);
            cord.Cord = Art("Cord", cord.transform, Vector3.zero);
            // The cord starts at its minimum length along x and 0.5 high. Extend and MoveBack each
            // take 1 s, with a 2 s wait before moving back.
            cord.Cord.size = new Vector2(cord.CordMinSize, 0.5f);
            cord.Extend = Ease(1f);
            cord.MoveBack = Ease(1f);
            cord.WaitBeforeMovingBack = 2f;
        }

        static partial void BuildRoofAndMachine(MainScene scene)
        {
            // Camera is set by Main. Feeding and World, along with the crane, its anchor and its
            // control used below, must come from a builder that ran earlier.
            var camera = scene.Camera;
            var feeding = scene.Feeding;

            var world = scene.World;
            var cameraManager = Object<CameraManager>("CameraManager", world);
            cameraManager.MainCamera = camera;
            cameraManager.Move = Ease(1.5f);
            // Each screen's camera spot: garbage at the origin, roof 10 up, machine 20 up (where
            // Machine places its root), and picnic 20 to the right (where the picnic container is
            // placed). All sit at z = -10, the main camera's depth.
            var screens = new Dictionary<CameraPosition.Screen, Vector3>
            {
                { CameraPosition.Screen.Garbage, new Vector3(0f, 0f, -10f) },
                { CameraPosition.Screen.Roof, new Vector3(0f, 10f, -10f) },
                { CameraPosition.Screen.Machine, new Vector3(0f, 20f, -10f) },
                { CameraPosition.Screen.Picnic, new Vector3(20f, 0f, -10f) },
            };
            foreach (var screen in screens)
            {
                // One CameraPosition child is made per entry, named after its screen, for example
                // "CameraPositionRoof".
                var position = Object<CameraPosition>("CameraPosition" + screen.Key, cameraManager.transform);
                position.ForScreen = screen.Key;
                position.MainCamera = camera;
                position.transform.position = screen.Value;
            }

            // The garbage part made the crane, its anchor and its control; here they are completed. The crane hangs
            // from its top: a dynamic body whose hook (Anchor) the joint holds offscreen until the round's last type is eaten.
            var crane = feeding.Crane;
            crane.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            crane.GetComponent<Rigidbody2D>().gravityScale = 0f;
            crane.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("crane_hook");
            crane.gameObject.AddComponent<BoxCollider2D>();
            // The crane starts one unit above the feeding component's offscreen anchor.
            crane.transform.position = feeding.OffscreenAnchor.position + new Vector3(0f, 1f, 0f);
            crane.MainCamera = camera;
            crane.Anchor = new Vector2(0f, -1f);
            // The crane is limited to 5%–95% of the viewport's width and 20%–95% of its height.
            crane.MinViewportX = 0.05f;
            crane.MaxViewportX = 0.95f;
            crane.MinViewportY = 0.2f;
            crane.MaxViewportY = 0.95f;
            crane.LightPeriod = 0.25f;
            // Three lights sit 0.5 apart at local x = -0.5, 0 and 0.5, all at y = 0.5.
            crane.Lights = Enumerable.Range(0, 3).Select(i => Art("CraneLight" + i, crane.transform, new Vector3(-0.5f + 0.5f * i, 0.5f, 0f)).gameObject).ToArray();
            var craneTop = Object<Rigidbody2D>("CraneTop", world);
            craneTop.transform.position = new Vector3(-7f, 8f, 0f);
            craneTop.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("crane_top");
            var craneTopTarget = Object("CraneTopTarget", world).transform;
            craneTopTarget.position = new Vector3(0f, 14f, 0f);
            feeding.CraneControlBanja.transform.position = new Vector3(11f, -3f, 0f);
            feeding.CraneControlBanja.AddComponent<SpriteRenderer>().sprite = new Sprite("crane_control_banja");
            // The animator is kept in a local variable and handed to feeding near the end,
            // together with the other crane-control settings.
            var craneControlAnimator = feeding.CraneControlBanja.AddComponent<Animator>();

            // The chute at (-5, 23) lies in the machine screen, whose camera sits at y = 20. Its
            // offscreen offset is six units further left.
            var chute = Art("FactoryChute", world, new Vector3(-5f, 23f, 0f)).gameObject.AddComponent<FactoryChute>();
            chute.OffscreenOffset = new Vector3(-6f, 0f, 0f);
            chute.MoveIn = Ease(0.5f);
            chute.MoveOut = Ease(0.5f);
            chute.FlyingProductContainer = Object("FlyingProducts", chute.transform);
            chute.FlyingProductContainer.transform.localPosition = new Vector3(1f, -0.5f, 0f);
            // The prefab holds only a SpriteRenderer. Flying products are parented under
            // FlyingProducts, which sits at (1, -0.5) from the chute.
            chute.FlyingProductPrefab = EngineHost.CreatePrefab("FlyingProduct", root => root.AddComponent<SpriteRenderer>());
            // Ordinary products draw an x distance from 3–6 and a y distance from -4 to -2. Metal
            // ones use the narrower ranges 2–3 and -3 to -2.
            chute.FlyingProductXDistance = new RandomFloat(3f, 6f);
            chute.FlyingProductXDistanceMetal = new RandomFloat(2f, 3f);
            chute.FlyingProductYDistance = new RandomFloat(-4f, -2f);
            chute.FlyingProductYDistanceMetal = new RandomFloat(-3f, -2f);
            chute.FlyingProductTargetRotation = new RandomFloat(-360f, 360f);
            chute.FlyingProductAlphaCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            chute.FlyingProductXCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            chute.FlyingProductYCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            chute.FlyingProductRotationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            chute.FlyingDuration = 1f;
            chute.FlyingProductPeriod = 0.1f;
            chute.NumberOfFlyingProducts = 10;

            var machineManager = Object<MachineManager>("MachineManager", world);
            // Each product type gets one entry, paired with the same name RegisterMachineScenes
            // registered it under, so every lookup finds a registered scene.
            machineManager.ProductToMachineScene = ProductConfig.AllTypes
                .Select(t => new MachineManager.ProductTypeMachineScene { Type = t, SceneName = MachineSceneName(t) }).ToArray();
            machineManager.InstrumentsShowSound = "InstrumentsShow";
            machineManager.Instruments = Object("Instruments", machineManager.transform).transform;
            machineManager.Instruments.localPosition = new Vector3(0f, 16f, 0f);
            // The instruments are shown at local y = 16. InstrumentsHiddenY is 11, five units
            // lower.
            machineManager.InstrumentsHiddenY = 11f;
            machineManager.ShowAnimationCurve = Ease(0.5f);
            var eject = Art("EjectButton", machineManager.Instruments, new Vector3(6f, 0f, 0f)).gameObject.AddComponent<PointerEventTrigger>();
            eject.gameObject.AddComponent<BoxCollider2D>();

            var playlist = Object<PlaylistController>("MachinePlaylist");
            playlist.gameObject.AddComponent<AudioSource>();
            playlist.startPlaylistName = "Machine";
            // Concat puts "Machine" first, followed by one name per product type. Each name
            // becomes a playlist holding all three MachineClips; two product types would give
            // three playlists. startPlaylistName selects the first.
            playlist.playlists = new[] { "Machine" }.Concat(ProductConfig.AllTypes.Select(MachineSceneName))
                .Select(n => new MasterAudio.Playlist { playlistName = n, clipNames = MachineClips.ToList() }).ToList();

            var canvas = new GameObject("MachineCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var factory = UI<FactoryController>("MusicPanel", canvas.transform);
            factory.gameObject.AddComponent<Image>().sprite = new Sprite("music_panel");
            factory.OnScreenPosition = new Vector2(0f, 120f);
            factory.OffScreenPosition = new Vector2(0f, -300f);
            factory.ShowAnimationCurve = Ease(0.5f);
            factory.HideAnimationCurve = Ease(0.5f);
            factory.Playlist = playlist;
            foreach (var clip in MachineClips)
            {
                // A per-iteration copy, captured by the three lambdas below.
                var id = clip;
                var button = UI<Button>("Button" + id, factory.transform);
                button.gameObject.AddComponent<Image>().sprite = new Sprite("music_button_" + id);
                var trigger = button.gameObject.AddComponent<ButtonTrigger>();
                trigger.ActivateStateOn = new[] { UI<Image>("On", button.transform).gameObject };
                trigger.ActivateStateOff = new[] { UI<Image>("Off", button.transform).gameObject };
                // A click flips the trigger's state. Turning on or off then passes this button's
                // clip name to the panel.
                button.onClick.AddListener(() => trigger.FlipState(false));
                trigger.OnSetOn.AddListener(() => factory.OnActiveButton(id));
                trigger.OnSetOff.AddListener(() => factory.OnDeactivateButton(id));
            }

            // The container is pinned to the bottom centre (0.5, 0) of the camera's viewport.
            var machineBanjaContainer = Object<AnchorToViewportPoint>("MachineBanjaContainer", world);
            machineBanjaContainer.ViewportPoint = new Vector2(0.5f, 0f);
            machineBanjaContainer.MainCamera = camera;
            // Only the prefab's PopinBanja component is kept. It is stored on MainScene and later
            // given to feeding as MachineBanja.
            scene.MachineBanja = EngineHost.CreatePrefab("MachineBanja", root =>
            {
                root.AddComponent<SpriteRenderer>().sprite = new Sprite("machine_banja");
                var popin = root.AddComponent<PopinBanja>();
                popin.BanjaAnimator = root.AddComponent<Animator>();
                popin.MoveInOffset = new Vector3(4f, 0f, 0f);
                popin.MoveIn = Ease(0.5f);
                popin.MoveOut = Ease(0.5f);
                popin.Wait = 1f;
                popin.MoveInTrigger = "MoveIn";
                popin.MoveOutTrigger = "MoveOut";
            }).GetComponent<PopinBanja>();

            // This must run before the wiring below, because it sets scene.NewProduct and
            // scene.Picnic, which the listeners use. It also moves feeding's
            // UsedProductPicnicPosition under the picnic.
            BuildNewProductAndPicnic(scene);

            feeding.CraneTop = craneTop;
            feeding.CraneTopTarget = craneTopTarget;
            feeding.CraneControlBanjaAnimator = craneControlAnimator;
            feeding.CraneControlBanjaMoveIn = Ease(0.5f);
            feeding.CraneControlBanjaMoveOut = Ease(0.5f);
            feeding.CraneControlBanjaOnscreenXOffset = -4f;
            feeding.Lifting = Ease(1.5f);
            feeding.MaxDistanceForCollection = 3f;
            feeding.WaitBeforeLifting = 1f;
            feeding.CraneMoveDuration = 1.5f;
            feeding.CraneMovePositionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            feeding.CraneMoveRotationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            feeding.WaitAboveRoofTimeout = 10f;
            feeding.WaitAfterShake = 1f;
            feeding.FactoryChute = chute;
            feeding.MachineFactoryController = factory;
            feeding.MachineBanjaContainer = machineBanjaContainer;
            feeding.MachineBanja = scene.MachineBanja;
            feeding.MachineBanjaStartPosition = new Vector3(-5f, 1f, 0f);
            feeding.UsedProductScaleUp = Ease(0.8f);
            // Spin angles in degrees: 1800 is five full turns, 720 for batteries is two, and 1080
            // for combustibles is three.
            feeding.UsedProductSpinAngle = 1800f;
            feeding.UsedProductSpinAngleBattery = 720f;
            feeding.UsedProductSpinAngleCombustible = 1080f;
            feeding.UsedProductSpinCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            feeding.WaitAfterSpinning = 0.5f;
            feeding.UsedProductPicnicPositionMove = Ease(0.6f);
            feeding.BasketPicnicSlideIn = Ease(0.6f);
            feeding.BasketAfterPicnicMove = Ease(1.5f);

            // A click on the eject button calls ExitMachineScene. The OnMachineEject listeners, in
            // the order added, create the new product and then set up the picnic radio.
            eject.OnPointerClickEvent.AddListener(feeding.ExitMachineScene);
            feeding.OnMachineEject.AddListener(scene.NewProduct.CreateNewProduct);
            feeding.OnMachineEject.AddListener(scene.Picnic.SetupRadio);
            feeding.OnFinishedScrollingToGarbage.AddListener(scene.Picnic.AfterScreenDisappeared);
            feeding.OnFinishedScrollingToGarbage.AddListener(() => factory.Hide());
            // Selecting a used product sets feeding's next product config. When the new product
            // finishes scaling down, feeding starts a new round from the picnic.
            scene.NewProduct.OnUsedProductSelected.AddListener(feeding.SetNextProductConfig);
            scene.NewProduct.OnFinishedScalingDown.AddListener(feeding.StartNewFeedingFromPicnic);
            scene.NewProduct.BadgeBook = scene.BadgeBook;
        }

        private static void BuildNewProductAndPicnic(MainScene scene)
        {
            // The picnic container sits at (20, 0), matching the Picnic camera position, so every
            // picnic object below is placed relative to that screen.
            var picnic = Object<PicnicManager>("PicnicManager", scene.World);
            picnic.PicnicContainer = Object("Picnic", scene.World);
            picnic.PicnicContainer.transform.position = new Vector3(20f, 0f, 0f);
            var picnicRoot = picnic.PicnicContainer.transform;
            picnic.PicnicRadio = Art("Radio", picnicRoot, new Vector3(-5f, -2f, 0f)).gameObject.AddComponent<Animator>();
            picnic.PicnicRadioCord = Art("RadioCord", picnicRoot, new Vector3(-6f, -3f, 0f)).gameObject;
            picnic.WaitBeforePicnicStarts = 2f;

            var cup = Object<PicnicCup>("Cup", picnicRoot);
            cup.transform.localPosition = new Vector3(-2f, -3f, 0f);
            cup.Cup = Art("CupSprite", cup.transform, Vector3.zero).transform;
            cup.Shadow = Art("CupShadow", cup.transform, new Vector3(0f, -0.5f, 0f)).transform;
            // When the cup turns, its shadow shifts 0.5 right and stretches to 1.5 times its
            // width. The cup waits 0.2 s before its 0.5 s rotation.
            cup.ShadowRotatedOffset = new Vector3(0.5f, 0f, 0f);
            cup.ShadowRotatedScale = new Vector3(1.5f, 1f, 1f);
            cup.Delay = 0.2f;
            cup.Rotate = Ease(0.5f);
            var buns = Object<PicnicBuns>("Buns", picnicRoot);
            buns.transform.localPosition = new Vector3(0f, -3f, 0f);
            // Three bun states are stacked at the same spot, each lasting 0.5 s.
            buns.States = Enumerable.Range(0, 3).Select(i => Art("Buns" + i, buns.transform, Vector3.zero).gameObject).ToArray();
            buns.StateDuration = 0.5f;
            var jug = Object<PicnicJug>("Jug", picnicRoot);
            jug.transform.localPosition = new Vector3(2f, -3f, 0f);
            jug.ContentSprite = Art("JugContent", jug.transform, Vector3.zero);
            // The jug's content starts 1 wide and 2 high; TargetHeight is 0.2 and the scale-down
            // takes 1 s.
            jug.ContentSprite.size = new Vector2(1f, 2f);
            jug.TargetHeight = 0.2f;
            jug.ScaleDown = Ease(1f);
            picnic.OnPicnicStarts.AddListener(cup.StartRotating);
            picnic.OnPicnicStarts.AddListener(buns.StartEating);
            picnic.OnPicnicStarts.AddListener(jug.StartScaling);
            scene.Picnic = picnic;
            // With worldPositionStays false the object keeps its local values, and the next line
            // sets them to (0, -1). Under the picnic container that is world (20, -1).
            scene.Feeding.UsedProductPicnicPosition.SetParent(picnicRoot, false);
            scene.Feeding.UsedProductPicnicPosition.localPosition = new Vector3(0f, -1f, 0f);

            var newProduct = Object<NewProductManager>("NewProductManager", scene.World);
            newProduct.NewProductContainer = Object("NewProductContainer", scene.World);
            newProduct.NewProductPrefab = EngineHost.CreatePrefab("NewProduct", root => Object<SpriteRenderer>("Sprite", root.transform));
            newProduct.FactoryPosition = Object("NewProductFactoryPosition", scene.World);
            // The factory position (2, 21) lies in the machine screen. At z = -1 it is one unit
            // nearer the camera (z = -10) than objects at z = 0.
            newProduct.FactoryPosition.transform.position = new Vector3(2f, 21f, -1f);
            newProduct.PicnicPosition = Object("NewProductPicnicPosition", picnicRoot);
            newProduct.PicnicPosition.transform.localPosition = new Vector3(0f, 1f, -1f);
            newProduct.PicnicPositionBattery = Object("NewProductPicnicPositionBattery", picnicRoot);
            // The battery and combustible picnic spots are at local (-5, -1) and (-6, -1), which
            // is world (15, -1) and (14, -1).
            newProduct.PicnicPositionBattery.transform.localPosition = new Vector3(-5f, -1f, -1f);
            newProduct.PicnicPositionCombustible = Object("NewProductPicnicPositionCombustible", picnicRoot);
            newProduct.PicnicPositionCombustible.transform.localPosition = new Vector3(-6f, -1f, -1f);
            newProduct.UsedProductAppearsParticlePosition = Object("UsedProductAppearsParticles", scene.World);
            newProduct.CombustibleUsedProducts = new string[0];
            newProduct.ScaleUp = Ease(0.5f);
            newProduct.MoveUp = Ease(0.5f);
            newProduct.MoveToPicnicDuration = 1.5f;
            newProduct.MoveToPicnicDurationBattery = 1f;
            newProduct.MoveToPicnicCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            newProduct.MoveToPicnicExtraY = 3f;
            // This curve peaks at 1 halfway through and returns to 0. It goes with the
            // MoveToPicnicExtraY value of 3.
            newProduct.MoveToPicnicExtraYCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            newProduct.WaitBeforeScaleDownBattery = 2f;
            newProduct.ScaleDown = Ease(0.5f);
            newProduct.ScaleDownBattery = Ease(1f);
            newProduct.SpinAngleBattery = 900f;
            newProduct.SpinCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            newProduct.MoveToBadgeBook = Ease(0.8f);
            newProduct.MoveToBadgeBookScaleCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            // The badge book's tab sits in the screen's top right corner, so its position follows the camera.
            newProduct.BadgeBookPosition = Object("BadgeBookTabPosition", scene.Camera.transform).transform;
            // With the camera at z = -10, a local z of 10 puts the point at world z = 0, level
            // with the scene's sprites.
            newProduct.BadgeBookPosition.localPosition = new Vector3(8f, 4f, 10f);
            // The picnic prepares its screen when the new product starts scrolling there.
            newProduct.OnStartedScrollingToPicnic.AddListener(picnic.BeforeScreenAppears);
            scene.NewProduct = newProduct;
        }
    }

    public partial class MainScene
    {
        /// <summary>
        /// These fields are set by BuildRoofAndMachine and BuildNewProductAndPicnic for the
        /// builders that follow.
        /// </summary>
        public PopinBanja MachineBanja;
        public PicnicManager Picnic;
        public NewProductManager NewProduct;
    }
}
