/*
 * Registers the app's scenes with EngineHost by name and supplies the builders that fill them.
 * Small helpers create named objects, optionally parented or given a RectTransform for UI, plus a
 * tagged main camera. Main creates a MainScene, places the camera, then calls the part builders in
 * a fixed order, each reading what earlier parts stored on MainScene. Parts are partial methods,
 * and a call to one with no implementing part compiles to nothing.
 */
using Elnetec;
using Elnetec.Localization;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Example
{
    /// <summary>
    /// The scenes the host registers: each builder only creates the objects a scene holds and sets their fields,
    /// with blank placeholders for art.
    /// </summary>
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            // Splash is pointed at "Main", and Main in turn loads "Sound" at start.
            EngineHost.RegisterScene("Splash", Splash);
            EngineHost.RegisterScene("LoadingScreen", LoadingScreen);
            EngineHost.RegisterScene("Main", Main);
            EngineHost.RegisterScene("Sound", Sound);
            // Adds one scene per product type. As a partial method, the call is removed if no part
            // implements it.
            RegisterMachineScenes();
        }

        static partial void RegisterMachineScenes();

        public static GameObject Object(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        public static T Object<T>(string name, Transform parent = null) where T : Component
        {
            return Object(name, parent).AddComponent<T>();
        }

        public static T UI<T>(string name, Transform parent) where T : Component
        {
            // typeof(RectTransform) gives the object a RectTransform from creation, which UI
            // components need. Unlike Object, a parent is required here.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        public static Camera MainCamera(Vector3 position)
        {
            var camera = Object<Camera>("Main Camera");
            // The "MainCamera" tag is what Unity's Camera.main searches for.
            camera.tag = "MainCamera";
            camera.transform.position = position;
            return camera;
        }

        public static void Splash()
        {
            MainCamera(new Vector3(0f, 0f, -10f));
            var fade = Object<FadeInOut>("Fade");
            fade.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("splash");
            fade.fadeOutTime = 1f;
            var manager = Object<SplashSceneManager>("SplashSceneManager");
            manager.SceneNameToLoad = "Main";
            manager.Fade = fade;
            // The splash manager gets the fade and a 2 s TimeUntilFadeOut; the fade's own
            // fadeOutTime is 1 s.
            manager.TimeUntilFadeOut = 2f;
            Object<SetTargetFrameRate>("TargetFrameRate");
            Object<LanguageCode>("LanguageCode");
        }

        public static void LoadingScreen()
        {
            var canvas = new GameObject("LoadingScreenCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var background = UI<Image>("Background", canvas.transform);
            background.color = new Color(0.2f, 0.6f, 0.3f, 1f);
            var logo = UI<Image>("Logo", canvas.transform);
            logo.sprite = new Sprite("loading_logo");
            var text = UI<Text>("Text", canvas.transform);
            text.text = "Loading";
            var screen = canvas.AddComponent<Elnetec.LoadingScreen>();
            // The canvas is the only object listed in LoadingScreenGameObjects.
            screen.LoadingScreenGameObjects = new[] { canvas };
            screen.ImageToAnimateColor = logo;
            screen.TextToAnimateColor = text;
            screen.Background = background;
            screen.MinimumDisplayTime = 2f;
            screen.MaxWaitTimeForTokenHandIns = 10f;
        }

        /// <summary>
        /// The main scene: each part is built in its own file, later parts wiring themselves to the earlier ones.
        /// </summary>
        public static void Main()
        {
            var scene = new MainScene();
            scene.Camera = MainCamera(new Vector3(0f, 0f, -10f));
            // Schedules the "Sound" scene to load when Main starts.
            Object<LoadScenesAtStart>("LoadScenesAtStart").ScenesToLoad = new[] { "Sound" };
            // Order matters. Intro sets scene.Intro, BuildGarbageScreen must supply the feeding
            // component and world that BuildRoofAndMachine completes, and BuildParentsPage hooks
            // onto feeding's events.
            Intro(scene);
            BuildGarbageScreen(scene);
            BuildRoofAndMachine(scene);
            BuildLimitedVersion(scene);
            BuildParentsPage(scene);
            BuildBanners(scene);
            BuildAnalytics(scene);
        }

        static partial void BuildGarbageScreen(MainScene scene);
        static partial void BuildRoofAndMachine(MainScene scene);
        static partial void BuildLimitedVersion(MainScene scene);
        static partial void BuildParentsPage(MainScene scene);
        static partial void BuildBanners(MainScene scene);
        static partial void BuildAnalytics(MainScene scene);

        private static void Intro(MainScene scene)
        {
            var canvas = new GameObject("IntroCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var banner = UI<Image>("Banner", canvas.transform);
            banner.sprite = new Sprite("intro_banner");
            // The banner starts inactive; the play button inside it is hidden along with it.
            banner.gameObject.SetActive(false);
            var play = UI<Button>("PlayButton", banner.transform);
            play.gameObject.AddComponent<Image>().sprite = new Sprite("play_button");

            var container = Object<AnchorToViewportPoint>("IntroBanjaContainer");
            container.ViewportPoint = new Vector2(0.5f, 0f);
            container.MainCamera = scene.Camera;

            var intro = Object<IntroManager>("IntroManager");
            scene.Intro = intro;
            intro.Banner = (RectTransform)banner.transform;
            // The banner arrives from, and leaves toward, an offset 600 units above its place.
            intro.BannerArrivingOffset = new Vector2(0f, 600f);
            intro.BannerLeavingOffset = new Vector2(0f, 600f);
            intro.PlayButton = (RectTransform)play.transform;
            intro.TargetScale = new Vector3(1.1f, 1.1f, 1f);
            // The play button pulses over 1 s along a 0→1→0 curve, with a target scale of 1.1.
            intro.PlayButtonPulse = new CurveAndDuration(new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)), 1f);
            intro.IntroBanjaContainer = container;
            intro.IntroBanja = EngineHost.CreatePrefab("IntroBanja", root =>
            {
                root.AddComponent<SpriteRenderer>().sprite = new Sprite("banja");
                var popin = root.AddComponent<PopinBanja>();
                popin.BanjaAnimator = root.AddComponent<Animator>();
                popin.MoveInOffset = new Vector3(3f, 0f, 0f);
                popin.Wait = 1f;
                popin.MoveInTrigger = "MoveIn";
                popin.MoveOutTrigger = "MoveOut";
            }).GetComponent<PopinBanja>();
            play.onClick.AddListener(intro.OnPlayButtonPressed);
        }

        public static void Sound()
        {
            // BuildSound is a partial method; if no part implements it, the Sound scene is left
            // empty.
            BuildSound();
        }

        static partial void BuildSound();
    }

    /// <summary>
    /// What the main scene's parts hand on to each other while it is built.
    /// </summary>
    public partial class MainScene
    {
        /// <summary>
        /// Set in Main before any part builder runs, so every part can read it.
        /// </summary>
        public Camera Camera;
    }
}
