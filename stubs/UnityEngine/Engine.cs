// Stand-in for the Unity engine's player loop and services. Engine is the handle that the host program (example/)
// uses to play the engine's part: it boots, registers assets, builds the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float time; }
        internal class Routine { public MonoBehaviour owner; public IEnumerator routine; public object wait; public float until; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static Action<int> buildScene;
        static bool building;
        static int levelToLoad = -1;

        public static readonly List<Touch> touches = new List<Touch>();
        public static bool quit;
        public static int errors;

        /// <summary>
        /// A fresh start, as Unity's domain reload gives: the game's static fields go back to their initial values.
        /// Until Start, objects are made as assets are, without their messages.
        /// </summary>
        public static void Boot(Assembly game, string prefsPath, int width, int height, Action<int> sceneBuilder)
        {
            foreach (Type type in game.GetTypes())
                for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
                    if (!t.ContainsGenericParameters)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsLiteral && !f.IsInitOnly)
                                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                        if (t.TypeInitializer != null)
                            t.TypeInitializer.Invoke(null, null);
                    }
            objects.Clear(); toDestroy.Clear(); invokes.Clear(); routines.Clear(); assets.Clear(); touches.Clear();
            Time.time = Time.fixedTime = Time.deltaTime = 0;
            Time.timeScale = 1;
            Screen.width = width;
            Screen.height = height;
            PlayerPrefs.Load(prefsPath);
            buildScene = sceneBuilder;
            quit = false;
            errors = 0;
            building = true;
        }

        /// <summary>Registers an asset under its Resources path (none for a prefab that scenes reference directly).</summary>
        public static void Asset(string path, Object asset)
        {
            var prefab = asset as GameObject;
            if (prefab != null)
                foreach (Transform t in Tree(prefab.transform))
                    objects.Remove(t.gameObject);
            if (path != null)
                assets[path] = asset;
        }

        /// <summary>Loads scene 0.</summary>
        public static void Start()
        {
            levelToLoad = 0;
            EndOfFrame();
        }

        internal static void LoadLevel(int level) { levelToLoad = level; }

        /// <summary>One frame, in the order Unity runs it.</summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            StartAll();
            // Unlike Unity, which caps both deltaTime and the number of catch-up fixed steps at
            // Time.maximumDeltaTime, this loop runs as many fixed steps as the elapsed time needs.
            while (Time.timeScale > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                // During FixedUpdate, Time.time and Time.deltaTime keep this frame's values here,
                // whereas in Unity they return Time.fixedTime and Time.fixedDeltaTime there.
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeAll(true);
            }
            Broadcast("Update");
            ResumeAll(false);
            foreach (Invocation i in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.owner)
                    Call(i.owner, i.method);
            }
            foreach (NavMeshAgent agent in Components<NavMeshAgent>())
                agent.Move(Time.deltaTime);
            foreach (MonoBehaviour b in Behaviours(true))
            {
                Animator animator = b.GetComponent<Animator>();
                // Unity sends OnAnimatorIK once for each Animator layer that has its IK pass
                // turned on, passing that layer's index; here it goes to every started, live
                // script on an object with an enabled Animator, always with layer 0.
                if (animator && animator.enabled && b.live)
                    Call(b, "OnAnimatorIK", 0);
            }
            Broadcast("LateUpdate");
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (Object o in toDestroy.ToList())
                DestroyNow(o);
            toDestroy.Clear();
            if (levelToLoad < 0)
                return;
            int level = levelToLoad;
            levelToLoad = -1;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
                DestroyNow(g);
            Application.loadedLevel = level;
            building = true;
            buildScene(level);
            building = false;
            foreach (GameObject g in objects.ToList())
                foreach (Component c in g.components.ToList())
                    Sync(c);
            foreach (GameObject g in objects.ToList())
                if (g && g.activeInHierarchy)
                    g.SendMessage("OnLevelWasLoaded", level);
            StartAll();
        }

        /// <summary>Start, once, for each live script that has not had it; the next frame's Update comes after it.</summary>
        static void StartAll()
        {
            foreach (MonoBehaviour b in Behaviours(false))
                if (b.live && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
        }

        internal static IEnumerable<T> Components<T>() where T : Component
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();
        }

        static IEnumerable<MonoBehaviour> Behaviours(bool started)
        {
            return Components<MonoBehaviour>().Where(b => !started || b.started);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours(true))
                if (b.live)
                    Call(b, message);
        }

        /// <summary>Gives a script Awake, OnEnable and OnDisable as its object and its enabled flag require.</summary>
        internal static void Sync(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || building || b.destroyed || !objects.Contains(b.gameObject))
                return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool live = active && b.enabled && !b.destroyed;
            if (live != b.live)
            {
                b.live = live;
                Call(b, live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void SyncTree(GameObject g)
        {
            foreach (Transform t in Tree(g.transform))
                foreach (Component c in t.gameObject.components.ToList())
                    Sync(c);
        }

        static IEnumerable<Transform> Tree(Transform t)
        {
            return new[] { t }.Concat(t.Cast<Transform>().SelectMany(Tree)).ToList();
        }

        internal static void DestroyNow(Object o)
        {
            if (!o)
                return;
            var g = o as GameObject;
            if (g == null)
            {
                var c = (Component)o;
                if (c is Transform)
                    return;
                var b = c as MonoBehaviour;
                if (b != null && b.live)
                {
                    b.live = false;
                    Call(b, "OnDisable");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (Transform t in Tree(g.transform).Skip(1))
                DestroyNow(t.gameObject);
            foreach (Component c in g.components.ToList())
                DestroyNow(c);
            g.transform.destroyed = g.destroyed = true;
            g.transform.parent = null;
            objects.Remove(g);
        }

        /// <summary>Sends a message to one script: its method of that name, private or inherited, with or without the parameter.</summary>
        internal static void Call(Component c, string name, object value = null)
        {
            if (!(c is MonoBehaviour) || c.destroyed)
                return;
            var key = Tuple.Create(c.GetType(), name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            if (m == null)
                return;
            object result;
            try
            {
                result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                errors++;
                Debug.LogError(e.InnerException);
                return;
            }
            var routine = result as IEnumerator;
            if (routine != null)
                ((MonoBehaviour)c).StartCoroutine(routine);
        }

        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            try
            {
                if (!r.routine.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                errors++;
                Debug.LogError(e);
                return;
            }
            r.wait = r.routine.Current;
            var wait = r.wait as WaitForSeconds;
            if (wait != null)
                r.until = Time.time + wait.seconds;
            routines.Add(r);
        }

        static void ResumeAll(bool fixedStep)
        {
            foreach (Routine r in routines.ToList())
                if (!r.owner || !r.owner.gameObject.activeInHierarchy)
                    routines.Remove(r);
                else if (fixedStep ? r.wait is WaitForFixedUpdate : !(r.wait is WaitForFixedUpdate) && (!(r.wait is WaitForSeconds) || r.until <= Time.time))
                    Resume(r);
        }

        /// <summary>Instantiate: a copy of the object's tree whose references inside the tree point at the copies.</summary>
        internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            building = wasBuilding;
            SyncTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform)
                CopyTree(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields of serializable types.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serialized(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray)
                return Serialized(t.GetElementType());
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            Object mapped;
            if (o != null)
                return map.TryGetValue(o, out mapped) ? mapped : o;
            var array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            object instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, map);
            return instance;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadLevel(int index) { Engine.LoadLevel(index); }
        /// <summary>
        /// Only raises a flag for the host to read, while Unity's player shuts down.
        /// </summary>
        public static void Quit() { Engine.quit = true; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId, tapCount;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Touch[] touches { get { return Engine.touches.ToArray(); } }
        public static int touchCount { get { return Engine.touches.Count; } }
        public static Touch GetTouch(int index) { return Engine.touches[index]; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain settable fields in this stub, while in Unity width and height are
        /// read-only properties that follow the window.
        /// </summary>
        public static int width, height, sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>Kept in the host's file, written at each change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        internal static void Load(string file)
        {
            path = file;
            values.Clear();
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                    values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            // Unity instead writes PlayerPrefs to disk on PlayerPrefs.Save or when the application
            // quits.
            File.WriteAllLines(path, values.Select(v => v.Key + "=" + v.Value));
        }
    }

    public static class Resources
    {
        /// <summary>The asset the host registered at that path, else null.</summary>
        public static Object Load(string path)
        {
            Object asset;
            return Engine.assets.TryGetValue(path, out asset) ? asset : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}
