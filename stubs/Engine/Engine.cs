// Stand-in for the Unity player loop, driven by a host program (the example or a test): frames with
// Awake, Start, Update and coroutines, key presses, scene and asset registries, scene loading. Not
// Unity's code; the members a host calls are on Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int buildingScene, buildingAsset;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static AsyncOperation pendingLoad;
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static long frame;

        /// <summary>The scene last built, and every address Application.OpenURL was given.</summary>
        public static string activeScene { get; private set; }
        public static readonly List<string> openedURLs = new List<string>();

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Builds an asset (a prefab: it is not in any scene and never runs) and registers it for Resources.</summary>
        public static T RegisterAsset<T>(string path, Func<T> build) where T : Object
        {
            buildingAsset++;
            try { T asset = build(); assets[path] = asset; if (asset.name == null) asset.name = path; return asset; }
            finally { buildingAsset--; }
        }

        public static void Press(KeyCode key) { pressed.Add(key); }
        public static void Release(KeyCode key) { released.Add(key); }

        /// <summary>Tells every behaviour that the application gained or lost focus.</summary>
        public static void Focus(bool focus)
        {
            foreach (GameObject g in objects.ToArray()) if (!g.destroyed) g.SendMessage("OnApplicationFocus", focus);
        }

        /// <summary>Drops every object (those kept across loads too) and coroutine; with reloadPrefs, PlayerPrefs are read back from their file as at a new start.</summary>
        public static void Reset(bool reloadPrefs = false)
        {
            foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) g.DestroyHierarchy();
            objects.Clear();
            coroutines.Clear();
            pendingLoad = null;
            pressed.Clear(); released.Clear(); down.Clear(); up.Clear();
            openedURLs.Clear();
            activeScene = null;
            Time.time = 0;
            if (reloadPrefs) PlayerPrefs.Load();
        }

        /// <summary>Runs frames of dt seconds for the given time.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Frame(dt);
        }

        public static void Frame(float dt = 1f / 30f)
        {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            down = pressed; up = released;
            pressed = new HashSet<KeyCode>(); released = new HashSet<KeyCode>();

            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy) live.AddRange(g.components.OfType<MonoBehaviour>());
            foreach (MonoBehaviour b in live)
            {
                if (b.destroyed || !b.enabled || b.started) continue;
                b.started = true;
                object r = Call(b, "Start");
                if (r is IEnumerator e) Start(b, e);
            }
            foreach (MonoBehaviour b in live)
                if (!b.destroyed && b.enabled && b.started && b.gameObject.activeInHierarchy) Call(b, "Update");

            foreach (Coroutine c in coroutines.ToArray()) if (c.frame != frame) Step(c);
            coroutines.RemoveAll(c => c.done);

            AsyncOperation op = pendingLoad;
            if (op != null)
            {
                // Progress jumps to 0.9 in the first frame, and the scene loads in the next frame
                // that allows activation, while Unity's progress climbs over as many frames as the
                // load takes.
                if (op.progress < 0.9f) op.progress = 0.9f;
                else if (op.allowSceneActivation) { pendingLoad = null; LoadScene(op.sceneName); op.progress = 1f; op.isDone = true; }
            }
        }

        internal static void LoadScene(string name)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.keepOnLoad) g.DestroyHierarchy();
            int before = objects.Count;
            buildingScene++;
            try { scenes[name](); }
            finally { buildingScene--; }
            activeScene = name;
            foreach (GameObject g in objects.Skip(before).ToArray())
                if (!g.destroyed && g.transform.parent == null && g.activeInHierarchy) AwakeHierarchy(g);
        }

        internal static void AwakeHierarchy(GameObject root)
        {
            foreach (GameObject g in root.transform.SelfAndDescendants().ToArray())
            {
                if (!g.activeInHierarchy) continue;
                g.awoken = true;
                foreach (Component c in g.components.ToArray()) Awake(c);
            }
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed) { b.awoken = true; Call(b, "Awake"); }
        }

        static object Call(object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            return m != null && m.GetParameters().Length == 0 ? m.Invoke(target, null) : null;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return methods[key] = found;
        }

        // Instantiate copies what the engine would serialize: the scripts' public fields and the
        // engine components' state, with links into the original pointed at the copy.
        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private script fields are skipped even when marked SerializeField, while
                    // Unity's Instantiate copies them.
                    if (f.IsInitOnly || (!engine && !f.IsPublic) || f.Name == "started" || f.Name == "awoken") continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
            dst.AfterCopy();
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object m)) return m;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            // Lists and arrays of non-Object elements are returned as they are, so the copy shares
            // them with the original, while Unity's Instantiate gives the copy its own.
            return value;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, frame = frame };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.done) return;
            // Only destroying the owner ends a coroutine in this stub, while Unity also stops a
            // behaviour's coroutines when its GameObject is deactivated.
            if (c.owner.destroyed) { c.done = true; return; }
            if (Time.time < c.waitUntil - 1e-5) return;
            if (c.wait is Coroutine inner && !inner.done) return;
            if (c.wait is AsyncOperation op && !op.isDone) return;
            if (!c.routine.MoveNext()) { c.done = true; return; }
            c.wait = c.routine.Current;
            c.waitUntil = c.wait is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double waitUntil;
        internal long frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public static class Time
    {
        /// <summary>
        /// A float in this stub, like Unity's Time.deltaTime.
        /// </summary>
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// A double in this stub, while Unity's Time.time is a float.
        /// </summary>
        public static double time { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Null for a scene nobody registered; otherwise the load runs in the frames that follow.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.scenes.ContainsKey(sceneName)) return null;
            return Engine.pendingLoad = new AsyncOperation { sceneName = sceneName };
        }

        /// <summary>
        /// Loads the scene and runs Awake at once in this stub, while Unity finishes a LoadScene
        /// call in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
