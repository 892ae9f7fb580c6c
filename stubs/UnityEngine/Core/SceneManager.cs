// Stand-in for the engine's scene management (not the real engine): scenes are built by methods the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        private static int nextHandle;

        internal readonly string name;
        internal readonly int handle = ++nextHandle;
        internal bool loaded;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name { get { return data == null ? null : data.name; } }

        public bool isLoaded { get { return data != null && data.loaded; } }

        public int handle { get { return data == null ? 0 : data.handle; } }

        /// <summary>
        /// A scene that is not loaded gives an empty array here, unlike Unity, which throws
        /// ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var self = data;
            return Engine.objects.Where(go => go.sceneData == self && go.transform.parent == null && !go.isPrefab).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.data != b.data;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s == this;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<Action> pending = new List<Action>();
        private static SceneData active;
        internal static SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void Reset()
        {
            builders.Clear();
            loaded.Clear();
            pending.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            DontDestroyScene = new SceneData("DontDestroyOnLoad");
            active = new SceneData("Untitled") { loaded = true };
            loaded.Add(active);
        }

        static SceneManager()
        {
            Reset();
        }

        internal static SceneData ActiveSceneData { get { return active; } }

        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loaded.FirstOrDefault(s => s.name == name));
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
                return false;
            }
            active = scene.data;
            return true;
        }

        /// <summary>
        /// Loads on the next frame, as the engine does.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (Known(sceneName))
                pending.Add(() => Load(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Known(sceneName))
                return null;
            var operation = new AsyncOperation();
            pending.Add(() =>
            {
                Load(sceneName, mode);
                operation.Complete();
            });
            return operation;
        }

        /// <summary>
        /// Nothing stops the last loaded scene from being unloaded here, which leaves no active
        /// scene, while Unity refuses that unload and logs that unloading the last loaded scene is
        /// not supported.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = loaded.FirstOrDefault(s => s.name == sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var operation = new AsyncOperation();
            pending.Add(() =>
            {
                Unload(scene);
                operation.Complete();
            });
            return operation;
        }

        private static bool Known(string sceneName)
        {
            if (sceneName != null && builders.ContainsKey(sceneName))
                return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void Defer(Action operation)
        {
            pending.Add(operation);
        }

        internal static void ProcessPending()
        {
            var now = pending.ToList();
            pending.Clear();
            foreach (var operation in now)
                operation();
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var old in loaded.ToList())
                    Unload(old);

            var scene = new SceneData(sceneName) { loaded = true };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null)
                active = scene;

            var outer = Engine.buildingScene;
            Engine.buildingScene = scene;
            List<GameObject> made;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                Engine.buildingScene = outer;
                made = Engine.TakePending();
            }
            Engine.PlacePending(made);
            if (sceneLoaded != null)
                sceneLoaded(new Scene(scene), mode);
        }

        private static void Unload(SceneData scene)
        {
            foreach (var go in Engine.objects.Where(o => o.sceneData == scene && o.transform.parent == null).ToList())
                Engine.DestroyNow(go);
            scene.loaded = false;
            loaded.Remove(scene);
            if (active == scene)
                active = loaded.FirstOrDefault();
            if (sceneUnloaded != null)
                sceneUnloaded(new Scene(scene));
        }
    }
}
