// Stand-in for the engine's player loop (not the real engine): messages, coroutines, fixed steps and end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>
        /// Where new objects go: a scene being built (placed once it is built), a prefab, or the active scene.
        /// </summary>
        internal static SceneData buildingScene;
        internal static bool buildingPrefab;
        private static readonly List<GameObject> pendingPlacement = new List<GameObject>();

        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (var c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingPlacement.Clear();
            buildingScene = null;
            buildingPrefab = false;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.isPrefab = buildingPrefab;
            go.sceneData = buildingScene ?? SceneManager.ActiveSceneData;
            if (buildingPrefab)
                return;
            if (buildingScene != null || Cloner.cloning)
                pendingPlacement.Add(go);
            else
                go.placed = true;
        }

        /// <summary>
        /// Places the objects made while building or cloning, then wakes those that are live.
        /// </summary>
        internal static void PlacePending(IEnumerable<GameObject> made)
        {
            var list = made.ToList();
            foreach (var go in list)
            {
                pendingPlacement.Remove(go);
                go.placed = true;
            }
            foreach (var go in list)
                if (go.IsLive)
                    Activate(go);
        }

        internal static List<GameObject> TakePending()
        {
            var list = pendingPlacement.ToList();
            pendingPlacement.Clear();
            return list;
        }

        internal static IEnumerable<Object> LiveObjects()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.IsLive)
                    continue;
                yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed)
                        yield return c;
            }
        }

        internal static HashSet<GameObject> LiveSnapshot(GameObject root)
        {
            var set = new HashSet<GameObject>();
            foreach (var go in Subtree(root))
                if (go.IsLive)
                    set.Add(go);
            return set;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToArray())
                foreach (var go in Subtree(child.gameObject))
                    yield return go;
        }

        internal static void ApplyActivation(GameObject root, HashSet<GameObject> before)
        {
            foreach (var go in Subtree(root).ToArray())
            {
                bool live = go.IsLive;
                if (live && !before.Contains(go))
                    Activate(go);
                else if (!live && before.Contains(go))
                    Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (go.IsLive && !c.destroyed)
                    Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            if (!c.awakeCalled)
            {
                c.awakeCalled = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.IsLive)
                Call(c, "OnEnable");
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && b.enabled && c.awakeCalled)
                    Call(c, "OnDisable");
            foreach (var co in coroutines)
                if (co.owner.gameObject == go)
                    co.Stop();
        }

        private static MethodInfo Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (methods.TryGetValue(key, out var found))
                return found;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
                if (found != null)
                    break;
            }
            methods[key] = found;
            return found;
        }

        /// <summary>
        /// Calls an engine message by name, as the engine does: private methods too, and an IEnumerator result runs as a coroutine.
        /// </summary>
        internal static void Call(Component c, string message)
        {
            Send(c, message, null);
        }

        internal static bool Send(Component c, string message, object argument)
        {
            var method = Find(c.GetType(), message);
            if (method == null)
                return false;
            var args = method.GetParameters().Length == 0 ? null : new[] { argument };
            try
            {
                var result = method.Invoke(c, args);
                // Here any message that returns an IEnumerator runs as a coroutine, Update,
                // LateUpdate and FixedUpdate included. Unity reports an error for those three
                // instead of running them as coroutines.
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if (co.owner == owner)
                    co.Stop();
        }

        private static void Resume(Coroutine.Wait phase)
        {
            foreach (var co in coroutines.ToArray())
                if (co.Ready(phase))
                    co.Step();
            coroutines.RemoveAll(co => co.finished);
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                if (go.IsLive)
                    Deactivate(go);
                foreach (var c in go.components.ToArray())
                {
                    if (c.awakeCalled)
                        Call(c, "OnDestroy");
                    c.destroyed = true;
                }
                go.transform.DetachFromParent();
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                    return;
                }
                if (c is Behaviour b && b.enabled && c.awakeCalled && c.gameObject.IsLive)
                    Call(c, "OnDisable");
                if (c.awakeCalled)
                    Call(c, "OnDestroy");
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        private static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.Value <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due)
                DestroyNow(d.Key);
        }

        private static void SendAll(string message)
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (c.ReceivesUpdates && c.startCalled)
                        Call(c, message);
        }

        private static void RunStarts()
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (!c.startCalled && c.awakeCalled && c.ReceivesUpdates)
                    {
                        c.startCalled = true;
                        Call(c, "Start");
                    }
        }

        /// <summary>
        /// One frame of the player loop.
        /// </summary>
        internal static void Frame(float deltaTime)
        {
            Input.BeginFrame();
            Time.BeginFrame(deltaTime);
            SceneManager.ProcessPending();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixedStep();
                SendAll("FixedUpdate");
                foreach (var go in objects.ToArray())
                    foreach (var c in go.components.ToArray())
                        if (c.ReceivesUpdates)
                            c.OnPhysicsStep(Time.fixedDeltaTime);
                Resume(Coroutine.Wait.FixedUpdate);
                Time.EndFixedStep();
            }
            RunStarts();
            SendAll("Update");
            Resume(Coroutine.Wait.NextFrame);
            SendAll("LateUpdate");
            Resume(Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
        }
    }
}
