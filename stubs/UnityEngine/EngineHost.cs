// Stand-in for the Unity player loop: frames, scenes, assets, messages, the Destroy queue and clicks (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static List<GameObject> Roots { get; } = new List<GameObject>();
        public static List<string> Log { get; } = new List<string>();

        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> s_starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_waiting = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static List<Component> s_held = new List<Component>();
        static int s_hold;
        internal static int s_frame;
        internal static string s_sceneName = "", s_pendingScene;

        public static void Frame()
        {
            s_frame++;
            while (s_starts.Count > 0)
            {
                var starts = s_starts;
                s_starts = new List<MonoBehaviour>();
                foreach (var b in starts)
                {
                    if (b.m_destroyed || !b.m_enabledSent || b.m_started) continue;
                    b.m_started = true;
                    Send(b, "Start");
                }
            }
            // Each frame sends only Start and Update, with no FixedUpdate or LateUpdate, unlike
            // Unity's player loop.
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_enabledSent && b.m_started) Send(b, "Update");
            s_behaviours.RemoveAll(b => b.m_destroyed);
            // The tween library updates in Update, before the coroutines resume.
            TweenManager.Step(Time.deltaTime);
            Resume(c => c.m_kind == 1 && c.m_frame < s_frame || c.m_kind == 3 && c.m_op.isDone);
            Resume(c => c.m_kind == 2);
            while (s_destroyQueue.Count > 0)
            {
                var o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (s_pendingScene != null)
            {
                var scene = s_pendingScene;
                s_pendingScene = null;
                LoadScene(scene);
            }
        }

        static void Resume(Predicate<Coroutine> due)
        {
            s_waiting.RemoveAll(c => c.m_done);
            var run = s_waiting.FindAll(due);
            s_waiting.RemoveAll(due);
            foreach (var c in run) if (!c.m_done) c.Step();
        }

        public static void Run(float seconds)
        {
            // Frames are counted at 60 per simulated second, rounded: Run(0.5) steps 30 frames and
            // Run(0.01) steps 1. In Unity, the number of frames depends on the real frame rate.
            int frames = (int)Math.Round(seconds * 60.0);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;

        /// <summary>
        /// Unlike Unity's SceneManager.LoadScene, which finishes loading in the next frame, this
        /// destroys every root and builds the new scene within this call.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!s_scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var root in Roots.ToArray()) DestroyNow(root);
            s_sceneName = name;
            s_hold++;
            try { build(); }
            finally { EndHold(); }
        }

        public static void RegisterAsset(string resourcesPath, Object asset)
        {
            s_assets[resourcesPath] = asset;
            Resources.s_cache.Clear();
        }

        public static T Prefab<T>(Func<T> build) where T : Object
        {
            s_hold++;
            try
            {
                T result = build();
                var go = result as GameObject ?? (result as Component)?.m_gameObject;
                if (!ReferenceEquals(go, null))
                {
                    go.m_transform.Detach();
                    go.m_asset = true;
                }
                return result;
            }
            finally { EndHold(); }
        }

        public static bool Click(Button b)
        {
            if (Object.IsNull(b) || !b.interactable || !b.enabled || !b.gameObject.IsLive) return false;
            try { b.onClick.Invoke(); }
            catch (Exception e) { LogException(e); }
            return true;
        }

        public static void Reset()
        {
            foreach (var root in Roots.ToArray()) DestroyNow(root);
            Roots.Clear();
            s_assets.Clear();
            Resources.s_cache.Clear();
            PlayerPrefs.s_path = null;
            Log.Clear();
            s_waiting.Clear();
            s_destroyQueue.Clear();
            s_starts.Clear();
            s_behaviours.Clear();
            s_held.Clear();
            s_hold = 0;
            s_pendingScene = null;
            s_sceneName = "";
            TweenManager.s_tweens.Clear();
            Application.OpenedUrls.Clear();
            PlayMakerFSM.FsmList.Clear();
        }

        static void EndHold()
        {
            if (--s_hold > 0) return;
            var held = s_held;
            s_held = new List<Component>();
            foreach (var c in held) RefreshComponent(c);
        }

        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in Roots) Collect(r.m_transform, list);
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.m_gameObject);
            foreach (var c in t.m_children) Collect(c, list);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!Roots.Contains(go)) Roots.Add(go);
        }

        internal static void Added(GameObject go, List<Component> components)
        {
            foreach (var c in components) if (c is MonoBehaviour b) s_behaviours.Add(b);
            if (s_hold > 0) s_held.AddRange(components);
            else foreach (var c in components) RefreshComponent(c);
        }

        internal static void Refresh(GameObject go)
        {
            if (s_hold > 0 || go.m_destroyed) return;
            foreach (var c in go.m_components.ToArray()) RefreshComponent(c);
            foreach (var t in go.m_transform.m_children.ToArray()) Refresh(t.m_gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (s_hold > 0 || c.m_destroyed || !(c is MonoBehaviour b) || ReferenceEquals(b.m_gameObject, null)) return;
            var go = b.m_gameObject;
            if (go.IsLive && !b.m_awoken)
            {
                b.m_awoken = true;
                Send(b, "Awake");
            }
            bool want = go.IsLive && b.enabled && !b.m_destroyed;
            if (want && !b.m_enabledSent)
            {
                b.m_enabledSent = true;
                if (!b.m_started) s_starts.Add(b);
                Send(b, "OnEnable");
            }
            else if (!want && b.m_enabledSent)
            {
                b.m_enabledSent = false;
                Send(b, "OnDisable");
            }
            if (!go.IsLive) b.StopAllCoroutines();
        }

        internal static void Send(object target, string message)
        {
            var type = target.GetType();
            if (!s_messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                s_messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, null);
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        internal static void LogException(Exception e)
        {
            // Only the first stack-trace line is kept, while Unity's console logs the full trace.
            var trace = (e.StackTrace ?? "").Trim().Split('\n')[0].Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + trace);
        }

        internal static void QueueDestroy(Object o)
        {
            if (!Object.IsNull(o) && !s_destroyQueue.Contains(o)) s_destroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is Transform t) o = t.m_gameObject;
            if (o is GameObject go)
            {
                go.m_transform.Detach();
                Kill(go);
            }
            else if (o is Component c)
            {
                Kill(c);
                c.m_gameObject.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.m_components.ToArray()) Kill(c);
            foreach (var child in go.m_transform.m_children.ToArray()) Kill(child.m_gameObject);
            go.m_destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (b.m_enabledSent)
                {
                    b.m_enabledSent = false;
                    Send(b, "OnDisable");
                }
                if (b.m_awoken) Send(b, "OnDestroy");
                b.StopAllCoroutines();
            }
            c.m_destroyed = true;
        }
    }
}
