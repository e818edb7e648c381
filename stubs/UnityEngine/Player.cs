// Stand-in for the Unity engine: the player loop (UnityPlayer, the host's API), coroutines, yield instructions and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the stand-in: one static world, driven frame by frame.</summary>
    public static class UnityPlayer
    {
        /// <summary>Simulated seconds per frame (50 frames a second).</summary>
        public const float DeltaTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static double time;
        internal static int frameCount, loadedLevel;
        internal static int? pendingLoad;
        internal static bool deferAwake;
        internal static System.Random random = new System.Random();

        internal class Invocation { public MonoBehaviour owner; public string method; public double at; }

        /// <summary>Every line written through Debug (and print), in order.</summary>
        public static readonly List<string> Log = new List<string>();
        public static bool QuitRequested { get; internal set; }
        public static string LastOpenedURL { get; internal set; }
        public static Vector3 MousePosition { get; set; }
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1920;
        public static SystemLanguage Language { get; set; } = Application.LanguageOf(CultureInfo.CurrentUICulture);
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // ---- host API ----

        /// <summary>An empty world: every object destroyed (kept ones and prefabs too, with OnDestroy), prefs, time, input, scenes, coroutines gone.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent is null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            scenes.Clear(); prefs.Clear(); keysDown.Clear(); keysUp.Clear(); Log.Clear();
            time = 0; frameCount = 0; loadedLevel = 0; pendingLoad = null; deferAwake = false;
            QuitRequested = false; LastOpenedURL = null; MousePosition = Vector3.zero;
            ScreenWidth = 1080; ScreenHeight = 1920;
            Language = Application.LanguageOf(CultureInfo.CurrentUICulture);
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.targetFrameRate = -1;
            random = new System.Random();
        }

        /// <summary>What loading scene <paramref name="index"/> creates (stands for the scene file).</summary>
        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>Loads a scene now: non-kept objects destroyed, the builder run (Awake deferred till it returns, so that
        /// the builder sets fields first, as a scene file does), Awake/OnEnable, then OnLevelWasLoaded to every behaviour.</summary>
        public static void LoadScene(int index)
        {
            pendingLoad = null;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parent is null && !g.kept && !g.prefab) DestroyNow(g);
            loadedLevel = index;
            if (scenes.TryGetValue(index, out var build))
            {
                deferAwake = true;
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { deferAwake = false; }
            }
            foreach (var b in behaviours.ToArray()) Sync(b);
            Broadcast("OnLevelWasLoaded", index);
        }

        /// <summary>Marks a GameObject (and its hierarchy, and children added later) as a prefab: out of the scene until instantiated.</summary>
        public static GameObject MakePrefab(GameObject go) { MarkPrefab(go); return go; }

        /// <summary>One frame: Start, Update, LateUpdate, coroutines, Invokes, Destroys due, then a pending scene load.</summary>
        public static void Frame()
        {
            frameCount++;
            time += DeltaTime;
            try
            {
                var list = behaviours.ToArray();
                foreach (var b in list)
                    if (Live(b) && !b.started) { b.started = true; Message(b, "Start", null, false); }
                foreach (var b in list) if (Live(b) && b.started) Message(b, "Update", null, false);
                foreach (var b in list) if (Live(b) && b.started) Message(b, "LateUpdate", null, false);

                // Coroutines resume here, after every LateUpdate; in Unity a coroutine waiting on
                // null or WaitForSeconds resumes after Update and before LateUpdate, so code that
                // depends on that order behaves differently in this stub.
                foreach (var co in coroutines.ToArray())
                    if (!co.done && co.Ready()) co.Step();
                coroutines.RemoveAll(co => co.done);

                foreach (var inv in invokes.ToArray())
                {
                    if (inv.at > time + 1e-6) continue;
                    invokes.Remove(inv);
                    if (!inv.owner.destroyed) Message(inv.owner, inv.method, null, false);
                }

                foreach (var d in destroys.ToArray())
                    if (d.at <= time + 1e-6) { destroys.Remove(d); if (!d.obj.destroyed) DestroyNow(d.obj); }
            }
            finally
            {
                keysDown.Clear(); keysUp.Clear();
            }
            if (pendingLoad is int n) LoadScene(n);
        }

        /// <summary>Runs frames until <paramref name="seconds"/> of game time have passed.</summary>
        public static void RunSeconds(float seconds)
        {
            int n = (int)Math.Round(seconds / DeltaTime);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Focus(bool focus) => Broadcast("OnApplicationFocus", focus);
        public static void Pause(bool pause) => Broadcast("OnApplicationPause", pause);
        static void Broadcast(string msg, object value)
        {
            foreach (var b in behaviours.ToArray())
                if (b.awoken && !b.destroyed && !b.go.prefab && b.go.activeInHierarchy) Message(b, msg, value, true);
        }

        /// <summary>Input for the next frame.</summary>
        public static void KeyDown(KeyCode key) => keysDown.Add(key);
        public static void KeyUp(KeyCode key) => keysUp.Add(key);
        public static void MouseDown(int button) => KeyDown(KeyCode.Mouse0 + button);
        public static void MouseUp(int button) => KeyUp(KeyCode.Mouse0 + button);

        public static void Seed(int seed) => random = new System.Random(seed);

        /// <summary>The triggers an Animator was given, in order.</summary>
        public static IReadOnlyList<string> Triggers(Animator animator) => animator.triggers;

        /// <summary>The clips an AudioSource played with PlayOneShot, in order.</summary>
        public static IReadOnlyList<AudioClip> OneShots(AudioSource source) => source.oneShots;

        /// <summary>The torques a Rigidbody2D was given, in order.</summary>
        public static IReadOnlyList<float> Torques(Rigidbody2D body) => body.torques;

        // ---- world ----

        internal static IEnumerable<GameObject> InScene()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && !g.prefab && g.activeInHierarchy) yield return g;
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.isOn;

        internal static void MarkPrefab(GameObject go)
        {
            go.prefab = true;
            foreach (var c in go.transform.children) MarkPrefab(c.gameObject);
        }

        /// <summary>Awake / OnEnable / OnDisable as the behaviour's active state now says.</summary>
        internal static void Sync(MonoBehaviour b)
        {
            if (deferAwake || b.destroyed || b.go.prefab) return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken) { b.awoken = true; Message(b, "Awake", null, false); }
            if (b.destroyed) return;
            bool on = active && b.enabledValue && b.awoken;
            if (on && !b.isOn) { b.isOn = true; Message(b, "OnEnable", null, false); }
            else if (!on && b.isOn) { b.isOn = false; Message(b, "OnDisable", null, false); }
            if (!active) StopCoroutines(b, co => true);
        }

        internal static void SyncHierarchy(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b) Sync(b);
            foreach (var ch in g.transform.children.ToArray()) SyncHierarchy(ch.gameObject);
        }

        // Destroy takes effect at the end of the frame (the next one, when the host calls a handler between frames).
        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroys.Add((obj, time + t));
        }

        /// <summary>
        /// Destroying a Transform by itself only marks it destroyed in this stub and leaves its
        /// GameObject in place, while Unity refuses with an error and changes nothing.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b) EndBehaviour(b);
                g.transform.parentT?.children.Remove(g.transform);
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
                objects.Remove(g);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is MonoBehaviour b) EndBehaviour(b);
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void EndBehaviour(MonoBehaviour b)
        {
            if (b.isOn) { b.isOn = false; Message(b, "OnDisable", null, false); }
            if (b.awoken) Message(b, "OnDestroy", null, false);
            b.destroyed = true;
            behaviours.Remove(b);
            StopCoroutines(b, co => true);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name (with or without its argument); logs what it throws; an IEnumerator result runs as a coroutine.</summary>
        internal static void Message(MonoBehaviour b, string name, object arg, bool hasArg)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return;
            object result;
            try { result = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { hasArg ? arg : null } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            catch (Exception e) { Debug.LogException(e); return; }
            if (result is IEnumerator routine) StartCoroutine(b, routine, null);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (owner.go.prefab || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var co in coroutines) if (ReferenceEquals(co.owner, owner) && which(co)) co.done = true;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var root = CloneObject(srcGo, map, pairs);
            root.objName = srcGo.objName + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            SyncHierarchy(root);
            return map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.objName) { tag = src.tag, activeSelfValue = src.activeSelfValue };
            map[src] = g;
            if (src.transform is RectTransform) g.transform.ReplaceWith(new RectTransform());
            var st = src.transform; var t = g.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t; pairs.Add((st, t));
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g; g.comps.Add(n); map[c] = n; pairs.Add((c, n));
                if (n is MonoBehaviour b) behaviours.Add(b);
            }
            foreach (var ch in st.children)
            {
                var cg = CloneObject(ch.gameObject, map, pairs);
                cg.transform.parentT = t; t.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every instance field declared by the component's own classes is copied, private and
            // non-serialized ones too, while Unity's Instantiate copies only serialized fields and
            // leaves the others at their defaults.
            for (var t = from.GetType(); t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour fb) ((Behaviour)to).enabledValue = fb.enabledValue;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            // The clone's event keeps every listener added with AddListener, while Unity does not
            // serialize such runtime listeners, so a clone made by Instantiate starts without
            // them.
            if (v is Events.UnityEvent ev) return ev.Copy();
            if (v is Array a && a.GetType().GetElementType() is Type et && !et.IsValueType)
            {
                var copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) copy.Add(Remap(e, map));
                return copy;
            }
            return v;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        int resumeFrame;
        double resumeTime;

        internal bool Ready()
        {
            if (owner.destroyed || !owner.go.activeInHierarchy) { done = true; return false; }
            if (waitFor is Coroutine c) return c.done;
            return UnityPlayer.frameCount >= resumeFrame && UnityPlayer.time + 1e-6 >= resumeTime;
        }

        /// <summary>Runs the routine up to its next yield; an exception is logged and ends it.</summary>
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!moved) { stack.Pop(); if (stack.Count == 0) done = true; continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                // Any other yielded value, null or an AsyncOperation among them, waits exactly one
                // frame in this stub, while Unity waits on an AsyncOperation until it is done.
                waitFor = y;
                resumeFrame = UnityPlayer.frameCount + 1;
                resumeTime = y is WaitForSeconds w ? UnityPlayer.time + w.seconds : 0;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub; in Unity it stays false until the operation has finished.
        /// </summary>
        public bool isDone => true;
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 seconds every frame in this stub, while Unity measures each frame; there is
        /// no timeScale here, so nothing scales or pauses these values.
        /// </summary>
        public static float deltaTime => UnityPlayer.DeltaTime;
        public static float time => (float)UnityPlayer.time;
    }
}
