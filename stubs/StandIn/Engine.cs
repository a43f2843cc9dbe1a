// The engine stand-in's player loop: the scene's root objects, the life cycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), destruction at the end of the frame, GameObject.Find and scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<(float time, Object obj)> delayedDestroy = new List<(float, Object)>();
        static string pendingScene;
        public static string CurrentScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> Roots => roots;

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        /// <summary>Runs Awake, OnEnable and OnDisable for what the change of activity under go has woken or put to sleep.</summary>
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (go.isAsset || go.destroyed) return;
            var objects = only != null ? new List<Transform> { go.transform } : go.transform.SelfAndDescendants().ToList();
            foreach (Transform t in objects)
            {
                GameObject g = t.gameObject;
                foreach (Component c in only != null ? new[] { only } : g.components.ToArray())
                {
                    if (c.destroyed || c is Transform) continue;
                    bool active = g.activeInHierarchy;
                    if (active && !c.awoken)
                    {
                        c.awoken = true;
                        live.Add(c);
                        Messages.Call(c, "Awake", null);
                    }
                    if (c is Behaviour b && !c.destroyed)
                    {
                        bool on = g.activeInHierarchy && b.enabled && c.awoken;
                        if (on == c.enabledState) continue;
                        c.enabledState = on;
                        Messages.Call(c, on ? "OnEnable" : "OnDisable", null);
                        if (!on && !g.activeInHierarchy && c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
                    }
                }
            }
        }

        internal static void Destroy(Object o, float delay)
        {
            if (o is null || o.destroyed) return;
            if (delay > 0) delayedDestroy.Add((Time.time + delay, o));
            else if (!toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
                    foreach (Component c in t.gameObject.components.ToArray()) Finish(c);
                foreach (Transform t in go.transform.SelfAndDescendants().ToList()) t.gameObject.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                Finish(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Finish(Component c)
        {
            if (c.destroyed) return;
            if (c.enabledState) { c.enabledState = false; Messages.Call(c, "OnDisable", null); }
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, x => true); Invokes.Cancel(mb, null); }
            if (c.awoken) Messages.Call(c, "OnDestroy", null);
            c.destroyed = true;
            live.Remove(c);
        }

        public static IEnumerable<GameObject> ActiveObjects() =>
            roots.ToList().Where(r => r.activeInHierarchy).SelectMany(r => r.transform.SelfAndDescendants(false)).Select(t => t.gameObject);

        internal static IEnumerable<Component> SceneComponents(bool includeInactive) =>
            roots.ToList().SelectMany(r => r.transform.SelfAndDescendants(includeInactive)).SelectMany(t => t.gameObject.components);

        /// <summary>GameObject.Find: an active object by name, or by a path of names from any object ('/' first: from a root).</summary>
        public static GameObject Find(string path)
        {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            var candidates = fromRoot ? roots.Where(r => r.activeInHierarchy) : ActiveObjects();
            foreach (GameObject g in candidates.ToList())
            {
                if (g.name != parts[0]) continue;
                if (parts.Length == 1) return g;
                Transform t = g.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>Asks for a scene: at the end of the frame every root not kept by DontDestroyOnLoad goes, and
        /// the children of the prefab "Scenes/NAME" become the new roots.</summary>
        public static void LoadScene(string name) => pendingScene = name;

        /// <summary>Loads a scene at once (the host's start).</summary>
        public static void LoadSceneNow(string name)
        {
            // The old roots are destroyed and CurrentScene is set before the scene prefab is
            // looked up, so an unknown name leaves only the DontDestroyOnLoad objects. Unity
            // instead logs an error and keeps the current scene.
            foreach (GameObject r in roots.ToList()) if (!r.keepOnLoad) DestroyNow(r);
            CurrentScene = name;
            GameObject scene = Resources.Load<GameObject>("Scenes/" + name);
            if (scene == null) { UnityEngine.Debug.LogError("Scene '" + name + "' is not in the prefab table"); return; }
            GameObject copy = Cloner.CloneTree(scene, false);
            var sceneRoots = copy.transform.children.ToList();
            foreach (Transform child in sceneRoots) child.SetParent(null, false);
            foreach (Transform child in sceneRoots) Cloner.Activate(child.gameObject, null);
        }

        /// <summary>One frame of the player loop, as Unity runs it.</summary>
        public static void Frame()
        {
            // This loop has no FixedUpdate, physics or OnGUI step, unlike Unity's player loop.
            StartNew();
            Each("Update");
            Invokes.Run();
            Coroutines.Run(false);
            Each("LateUpdate");
            StartNew();
            Coroutines.Run(true);
            // Destruction comes after the end-of-frame coroutines, so those coroutines still see
            // objects destroyed this frame. Unity destroys them before rendering, and so before
            // WaitForEndOfFrame resumes.
            foreach (var d in delayedDestroy.Where(d => d.time <= Time.time).ToList()) { delayedDestroy.Remove(d); DestroyNow(d.obj); }
            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadSceneNow(s); }
            Time.Advance();
            Input.EndFrame();
        }

        /// <summary>Start for the behaviours not started yet; Unity also runs it for objects made during a frame
        /// before that frame ends.</summary>
        static void StartNew()
        {
            foreach (Component c in live.ToList())
                if (!c.started && c.enabledState && !c.destroyed && c is MonoBehaviour mb)
                {
                    c.started = true;
                    if (Messages.Call(c, "Start", null) is System.Collections.IEnumerator e) Coroutines.Start(mb, e);
                }
        }

        static void Each(string message)
        {
            foreach (Component c in live.ToList())
                if (c.started && c.enabledState && !c.destroyed) Messages.Call(c, message, null);
        }

        /// <summary>OnApplicationPause / OnApplicationQuit to every live behaviour.</summary>
        public static void Broadcast(string message, object arg)
        {
            foreach (Component c in live.ToList()) if (!c.destroyed) Messages.Call(c, message, arg);
        }

        /// <summary>Forgets the whole scene (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject r in roots.ToList()) DestroyNow(r);
            roots.Clear(); live.Clear(); toDestroy.Clear(); delayedDestroy.Clear();
            pendingScene = null; QuitRequested = false;
            Coroutines.Clear(); Invokes.Clear(); Time.Reset(); Input.EndFrame();
            UnityEngine.Random.InitState(Settings.GetInt("seed", 1));
            Resources.ClearCache();
        }
    }
}
