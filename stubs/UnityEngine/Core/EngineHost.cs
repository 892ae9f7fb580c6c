// Not part of the engine's API: the controls with which a host (the example or a test) plays the engine's part on this stand-in.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every message that Debug logged, with its type ("Log", "Warning", "Error", "Exception").
        /// </summary>
        public static readonly List<KeyValuePair<string, string>> Messages = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Whether Debug's messages are written to the console.
        /// </summary>
        public static bool EchoToConsole = true;

        /// <summary>
        /// Starts afresh: no objects, scenes, resources, stored preferences, input or logged messages; time at 0.
        /// </summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Resources.registered.Clear();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Time.Reset();
            Application.Reset();
            SystemInfo.deviceId = null;
            Purchasing.StoreTestHook.nextPurchasePaid = false;
            Screen.width = 1920;
            Screen.height = 1080;
            Messages.Clear();
        }

        /// <summary>
        /// Registers what a scene holds: the method builds its objects when the scene loads.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.builders[name] = build;
        }

        /// <summary>
        /// Registers what Resources.Load hands out under a path.
        /// </summary>
        public static void RegisterResource(string path, Object asset)
        {
            Resources.registered[path] = asset;
        }

        /// <summary>
        /// Builds a prefab: the objects made in build stay out of every scene and never receive messages; Instantiate clones them.
        /// </summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            bool outer = Engine.buildingPrefab;
            Engine.buildingPrefab = true;
            try
            {
                var root = new GameObject(name);
                build(root);
                return root;
            }
            finally
            {
                Engine.buildingPrefab = outer;
            }
        }

        /// <summary>
        /// Runs one frame of deltaTime seconds.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Engine.Frame(deltaTime);
        }

        /// <summary>
        /// Runs frames of deltaTime until seconds have passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.time + seconds - deltaTime * 0.5f;
            while (Time.time < end)
                Step(deltaTime);
        }

        /// <summary>
        /// Runs frames (a millisecond apart, so web requests can finish) until the condition holds, or maxSeconds of game time
        /// (or 20 s of real time) have passed; tells whether it held.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = 1f / 60f)
        {
            float end = Time.time + maxSeconds;
            var realEnd = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (Time.time >= end || DateTime.UtcNow > realEnd)
                    return false;
                Step(deltaTime);
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// The pointer as Input reads it from the next frame on.
        /// </summary>
        public static void SetMouse(Vector2 screenPosition, bool pressed)
        {
            Input.mousePosition = screenPosition;
            Input.nextButton = pressed;
        }

        public static void PressKey(KeyCode key)
        {
            Input.nextKeys.Add(key);
            Input.releaseAfterFrame.Add(key);
        }

        public static RuntimePlatform Platform
        {
            get { return Application.platform; }
            set { Application.platform = value; }
        }

        public static SystemLanguage SystemLanguage
        {
            get { return Application.systemLanguage; }
            set { Application.systemLanguage = value; }
        }

        /// <summary>
        /// The device's identifier (set null: this machine's).
        /// </summary>
        public static string DeviceUniqueIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
            set { SystemInfo.deviceId = value; }
        }

        /// <summary>
        /// The URLs that Application.OpenURL was asked to open, and whether Application.Quit was called.
        /// </summary>
        public static List<string> OpenedUrls { get { return Application.openedUrls; } }

        public static bool QuitRequested { get { return Application.quitRequested; } }
    }
}
