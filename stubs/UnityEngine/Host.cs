// A plain stand-in for the Unity engine: the host's part (frames, quit, clearing the scene), time,
// input, the application, the log, screenshots and saved preferences. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static int tick;

        /// <summary>One frame of 1/60 s: fixed steps with physics, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            // Every frame adds exactly 1/60 s however long it really takes, unlike Unity, where
            // frame time follows the real clock; time stands still between calls.
            Time.frameCount++;
            Time.time += Time.frameDelta;
            StartPending();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                Call("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixed = false;
            }
            StartPending();
            Call("Update");
            tick++;
            Resume(c => c.yieldFrame < Time.frameCount && (c.wait is WaitForSeconds ? Time.time >= c.resumeAt : !(c.wait is WaitForEndOfFrame)));
            Call("LateUpdate");
            int endOfFrame = ++tick;
            Resume(c => c.wait is WaitForEndOfFrame && c.yieldTick < endOfFrame);
            Input.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / Time.frameDelta); i > 0; i--) Frame();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (Live(mb)) Send(mb, "OnApplicationQuit");
        }

        /// <summary>Destroys the whole scene and resets time, input and physics, so a fresh scene can be built.</summary>
        public static void Clear()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            Physics.Reset();
            Input.Clear();
            Time.time = Time.fixedTime = 0;
            Time.frameCount = 0;
        }

        public static void UsePrefs(string file) => PlayerPrefs.Load(file);
        public static void Press(KeyCode key) => Input.keys.Add(key);
        public static void Click(int button) => Input.buttons.Add(button);
        public static void Touch(Touch touch) => Input.touches = new[] { touch };

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static void StartPending()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.started && mb.awoken && Live(mb)) { mb.started = true; Send(mb, "Start"); }
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (mb.started && Live(mb)) Send(mb, message);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && ready(c)) Step(c);
        }

        internal static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) c.done = true;
            else
            {
                c.wait = c.routine.Current;
                c.yieldFrame = Time.frameCount;
                c.yieldTick = tick;
                if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            }
            if (c.done) coroutines.Remove(c);
        }

        /// <summary>Calls a message by name on the script's class, private ones too, if it has one.</summary>
        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[(type, name)] = m;
            }
            try { m?.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        /// <summary>Awake and OnEnable when a script first becomes active in the hierarchy, OnEnable and OnDisable on later changes.</summary>
        internal static void Sync(GameObject g)
        {
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                if (!mb.awoken && Live(mb)) { mb.awoken = true; Send(mb, "Awake"); }
                if (Live(mb) && !mb.enabledCalled) { mb.enabledCalled = true; Send(mb, "OnEnable"); }
                else if (!Live(mb) && mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
                if (!g.activeInHierarchy) mb.StopAllCoroutines();
            }
            foreach (Transform t in g.transform.children.ToList()) Sync(t.gameObject);
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.gameObject = g;
            g.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) Physics.colliders.Add(col);
            if (c is Rigidbody rb) Physics.bodies.Add(rb);
        }

        internal static void Unregister(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Remove(mb);
            if (c is Collider col) Physics.colliders.Remove(col);
            if (c is Rigidbody rb) Physics.bodies.Remove(rb);
        }

        internal static void Forget(GameObject g)
        {
            g.transform.SetParent(null);
            foreach (Transform t in g.transform.children.ToList()) Forget(t.gameObject);
            foreach (Component c in g.components) { Unregister(c); c.destroyed = true; }
            g.destroyed = true;
            objects.Remove(g);
        }

        /// <summary>Copies a GameObject with its children and components; a copy of an inactive object is inactive.</summary>
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map, Transform parent)
        {
            var g = new GameObject(parent == null ? source.name + "(Clone)" : source.name) { tag = source.tag, layer = source.layer };
            g.active = source.active;
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.position = source.transform.position;
            g.transform.rotation = source.transform.rotation;
            g.transform.localScale = source.transform.localScale;
            g.transform.SetParent(parent);
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)memberwiseClone.Invoke(c, null);
                copy.id = ++Object.nextId;
                copy.Cloned();
                map[c] = copy;
                Attach(g, copy);
            }
            foreach (Transform t in source.transform.children) Clone(t.gameObject, map, g.transform);
            return g;
        }

        /// <summary>Points the references of a copied component at the copies of what they referred to.</summary>
        internal static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
                    else if (v is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy[i] is Object e && map.TryGetValue(e, out Object m)) copy[i] = m;
                        f.SetValue(c, copy);
                    }
                }
        }
    }

    public static class Time
    {
        internal static float frameDelta = 1f / 60f, fixedTime;
        internal static bool inFixed;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// deltaTime and smoothDeltaTime are fixed at 1/60 outside FixedUpdate, unlike Unity, where
        /// they follow the measured frame time.
        /// </summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float smoothDeltaTime => frameDelta;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static HashSet<int> buttons = new HashSet<int>();
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// GetKeyUp is true in the same frame as the press, just like GetKeyDown, unlike Unity,
        /// where it is true only in the frame the key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => keys.Contains(key);

        internal static void Clear()
        {
            keys.Clear();
            buttons.Clear();
            touches = new Touch[0];
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        /// <summary>
        /// targetFrameRate is stored but not read by Frame, unlike Unity, where it sets the frame
        /// rate.
        /// </summary>
        public static int targetFrameRate;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Errors go to standard output like any other log line, unlike Unity, which marks them as
        /// errors.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
        /// <summary>
        /// Does nothing, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    /// <summary>
    /// CaptureScreenshot writes the file at once, during the call, unlike Unity, which captures
    /// after the frame has been rendered.
    /// </summary>
    public static class ScreenCapture
    {
        /// <summary>There is no renderer: the picture is a blank 1x1 placeholder PNG.</summary>
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(filename,
            Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
    }

    /// <summary>Values live in memory, loaded from one plain file (key, tab, value a line) that Save writes.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        /// <summary>
        /// Prefs live in the file passed from Host.UsePrefs, unlike Unity, which keeps them in a
        /// per-platform store; lines without exactly one tab are skipped.
        /// </summary>
        internal static void Load(string file)
        {
            path = file;
            values.Clear();
            if (File.Exists(file))
                foreach (string[] kv in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(kv => kv.Length == 2))
                    values[kv[0]] = kv[1];
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();

        /// <summary>
        /// Writes only when called; Quit does not call it, unlike Unity, which also saves
        /// preferences when the application quits.
        /// </summary>
        public static void Save()
        {
            if (path != null) File.WriteAllLines(path, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }
}
