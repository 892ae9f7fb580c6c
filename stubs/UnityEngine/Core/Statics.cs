// Stand-in for the engine's static services (not the real engine): time, input, application, logging, preferences, resources, screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        // The host's frames are the time that passes: real time is their unscaled sum.
        public static float realtimeSinceStartup { get; private set; }

        private static float frameDeltaTime;

        internal static void Reset()
        {
            time = deltaTime = fixedTime = frameDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float delta)
        {
            frameCount++;
            realtimeSinceStartup += delta;
            // The step is not clamped, while Unity caps deltaTime at Time.maximumDeltaTime, which
            // is a third of a second by default.
            frameDeltaTime = deltaTime = delta * timeScale;
            time += deltaTime;
        }

        /// <summary>
        /// Only deltaTime switches to the fixed step, while Unity also makes Time.time return
        /// fixedTime inside FixedUpdate.
        /// </summary>
        internal static void BeginFixedStep()
        {
            deltaTime = fixedDeltaTime;
        }

        internal static void EndFixedStep()
        {
            fixedTime += fixedDeltaTime;
            deltaTime = frameDeltaTime;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public static class Input
    {
        internal static bool nextButton;
        internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        private static bool button, previousButton;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.LandscapeLeft;

        internal static void Reset()
        {
            nextButton = button = previousButton = false;
            nextKeys.Clear();
            releaseAfterFrame.Clear();
            keys.Clear();
            previousKeys.Clear();
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.LandscapeLeft;
        }

        internal static void BeginFrame()
        {
            previousButton = button;
            button = nextButton;
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
            keys.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.ExceptWith(releaseAfterFrame);
            releaseAfterFrame.Clear();
        }

        /// <summary>
        /// Only button 0 is ever reported, so buttons 1 and 2 always give false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Input.button && !previousButton;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !Input.button && previousButton;
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        /// <summary>
        /// An unknown key name gives false here, unlike Unity, which throws ArgumentException.
        /// </summary>
        public static bool GetKey(string name)
        {
            return Enum.TryParse(name, true, out KeyCode key) && GetKey(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !previousKeys.Contains(key);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Danish = 7,
        English = 10,
        Finnish = 13,
        French = 14,
        German = 15,
        Norwegian = 27,
        Spanish = 34,
        Swedish = 35,
        Unknown = 42
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        internal static readonly List<string> openedUrls = new List<string>();
        internal static bool quitRequested;

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static string identifier { get { return "com.elnetec.game"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        internal static void Reset()
        {
            openedUrls.Clear();
            quitRequested = false;
            platform = RuntimePlatform.Android;
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
            backgroundLoadingPriority = ThreadPriority.BelowNormal;
        }

        /// <summary>
        /// Nothing is opened: the URL is only recorded for EngineHost.OpenedUrls and logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// The application keeps running: the call only sets the flag read by
        /// EngineHost.QuitRequested and logs.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Debug
    {
        private static void Write(string type, object message, Object context)
        {
            var text = message == null ? "Null" : message.ToString();
            EngineHost.Messages.Add(new KeyValuePair<string, string>(type, text));
            if (EngineHost.EchoToConsole)
                Console.WriteLine(type == "Log" ? text : type + ": " + text);
        }

        public static void Log(object message, Object context = null)
        {
            Write("Log", message, context);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write("Warning", message, context);
        }

        public static void LogError(object message, Object context = null)
        {
            Write("Error", message, context);
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Write("Exception", exception, context);
        }

        public static void DrawRay(Vector3 start, Vector3 direction, Color color)
        {
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are lost when the process ends, unlike Unity, which
        /// stores them on disk.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (!registered.TryGetValue(path, out var asset))
                return null;
            if (asset is T t)
                return t;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
                return (T)(object)go.GetComponent(typeof(T));
            return null;
        }

        /// <summary>
        /// Done on a later frame, as the engine's background loading is.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { loaded = Load<T>(path) };
            SceneManagement.SceneManager.Defer(request.Complete);
            return request;
        }

        /// <summary>
        /// Nothing is unloaded: the operation only completes on a later frame, while Unity frees
        /// the assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            SceneManagement.SceneManager.Defer(operation.Complete);
            return operation;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Fills the public fields; text that is not JSON throws ArgumentException, as the engine does.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            try
            {
                // System.Text.Json also fills public properties and skips private [SerializeField]
                // fields, whereas Unity's JsonUtility uses only serializable fields.
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        /// <summary>
        /// This is a fixed value, while Unity reports the display's real dpi.
        /// </summary>
        public static float dpi { get { return 326f; } }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }
    }

    public static class SystemInfo
    {
        internal static string deviceId;

        public static string deviceUniqueIdentifier
        {
            get { return deviceId ?? Environment.MachineName.ToLowerInvariant() + "-stand-in-device"; }
        }

        /// <summary>
        /// This is a fixed value in megabytes, while Unity reports the device's actual memory.
        /// </summary>
        public static int systemMemorySize { get { return 2048; } }
    }

    public static class QualitySettings
    {
        private static int level = 2;

        public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
