// Stand-in for the engine's player loop: the scene table the host fills, scene loading (single,
// additive, async), the frame loop (Start, Update, coroutines, Invoke, LateUpdate, delayed
// Destroy), cloning of prefabs, the app's time in the background, and the engine's messages,
// called by name as the engine does.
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
        internal class Invocation { public string method; public float at; public float repeat; }

        /// <summary>The scenes of the build, in build order: name to the code that lays out its root objects.</summary>
        public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        /// <summary>The prefabs under Resources: path to the code that builds the prefab.</summary>
        public static readonly Dictionary<string, Func<Object>> Prefabs = new Dictionary<string, Func<Object>>();
        /// <summary>Everything the game logged, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions thrown by the game's messages and callbacks, logged and kept as the engine does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static TextWriter Output = Console.Out;
        public static event Action Frame;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Object> templates = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static List<GameObject> building;
        internal static bool BuildingTemplate;
        public static string ActiveScene { get; private set; }

        /// <summary>Forgets every object, scene, prefab, log line and clock reading: a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var o in objects) { o.destroyed = true; foreach (var c in o.components) c.destroyed = true; }
            objects.Clear(); doomed.Clear(); operations.Clear(); nextFrame.Clear(); templates.Clear(); Log.Clear(); Errors.Clear();
            ActiveScene = null; building = null; Frame = null;
            Time.Reset();
            // A fixed seed makes every run repeat here; Unity seeds its generator randomly at
            // startup.
            Random.InitState(1);
            Input.Reset();
            PlayerPrefs.Reload();
        }

        internal static void Register(GameObject go)
        {
            if (go.isTemplate) return;
            objects.Add(go);
            building?.Add(go);
        }
        public static IEnumerable<GameObject> Live() { return objects.Where(o => !o.destroyed).ToList(); }
        public static IEnumerable<GameObject> Roots() { return Live().Where(o => o.transform.parent == null); }

        public static int SceneIndex(string name) { return Scenes.FindIndex(s => s.Key == name); }

        /// <summary>True when the scene is in the build; else the engine's error is logged.</summary>
        public static bool InBuild(string name)
        {
            if (SceneIndex(name) >= 0) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        /// <summary>Loads a scene now: single mode drops every object not kept across loads.</summary>
        public static void LoadScene(string name, bool additive)
        {
            if (!InBuild(name)) return;
            var index = SceneIndex(name);
            var first = ActiveScene == null;
            if (!additive) foreach (var root in Roots().Where(r => !r.keep)) DestroyNow(root);
            if (!additive || ActiveScene == null) ActiveScene = name;
            Build(Scenes[index].Value);
            // The engine sends OnLevelWasLoaded after a single load, not for the first scene nor an additive one.
            if (!additive && !first) foreach (var b in Behaviours().ToList()) Call(b, "OnLevelWasLoaded", new object[] { index });
        }

        /// <summary>Runs a layout: objects made inside it get their blank references, then Awake and OnEnable.</summary>
        static void Build(Action layout)
        {
            var outer = building;
            building = new List<GameObject>();
            List<GameObject> made;
            try { layout(); }
            finally { made = building; building = outer; }
            foreach (var go in made.ToList()) foreach (var c in go.components.ToList()) FillReferences(c);
            Wake(made);
        }

        static void Wake(IEnumerable<GameObject> made)
        {
            var list = made.ToList();
            foreach (var go in list.Where(g => g.activeInHierarchy))
                foreach (var c in go.components.ToList()) Awaken(c);
            foreach (var go in list.Where(g => g.activeInHierarchy))
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) if (b.isActiveAndEnabled) Call(b, "OnEnable", new object[0]);
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Call(c, "Awake", new object[0]);
        }

        /// <summary>Builds (once) and returns the prefab at a Resources path; prefabs never run.</summary>
        public static Object Template(string path)
        {
            if (templates.TryGetValue(path, out var t)) return t;
            if (!Prefabs.TryGetValue(path, out var make)) return null;
            var was = BuildingTemplate; BuildingTemplate = true;
            try
            {
                t = make();
                var go = t as GameObject ?? (t as Component)?.gameObject;
                if (go != null) foreach (var c in go.GetComponentsInChildren<Component>(true)) FillReferences(c);
            }
            finally { BuildingTemplate = was; }
            if (t != null) t.name = t.name ?? Path.GetFileName(path);
            return templates[path] = t;
        }

        /// <summary>Gives unset inspector references of engine types a blank object, as a loaded scene would.</summary>
        internal static void FillReferences(Component c)
        {
            if (c.GetType().Namespace?.StartsWith("UnityEngine") == true) return;
            for (var type = c.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.GetCustomAttribute<HideInInspector>() != null || f.IsInitOnly) continue;
                    var ft = f.FieldType;
                    if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || ft.Namespace?.StartsWith("UnityEngine") != true) continue;
                    if ((Object)f.GetValue(c)) continue;
                    // Unity leaves an unassigned inspector reference null, and using it throws
                    // UnassignedReferenceException; this stub fills it with a fresh blank object
                    // placed under the owner.
                    f.SetValue(c, Blank(ft, f.Name, c.transform));
                }
        }

        static Object Blank(Type type, string name, Transform owner)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner, false);
                return type == typeof(GameObject) ? go : (Object)go.AddComponent(type);
            }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        internal static void MakeRect(GameObject go)
        {
            var old = (Transform)go.components[0];
            var rect = new RectTransform { gameObject = go, name = go.name };
            rect.CopyFrom(old);
            go.components[0] = rect;
            // The new transform takes the old one's place in the hierarchy.
            rect.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rect;
            foreach (var child in old.children) { child.parentValue = rect; rect.children.Add(child); }
        }

        internal static List<MonoBehaviour> ActiveBehaviours(GameObject go)
        {
            return go.GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.isActiveAndEnabled).ToList();
        }

        internal static void ActivationChanged(GameObject go, List<MonoBehaviour> before)
        {
            if (go.isTemplate || (building != null && building.Contains(go))) return;
            if (go.activeInHierarchy)
            {
                var all = go.GetComponentsInChildren<Component>(false);
                foreach (var c in all) Awaken(c);
                foreach (var b in all.OfType<MonoBehaviour>()) if (b.isActiveAndEnabled && !before.Contains(b)) Call(b, "OnEnable", new object[0]);
            }
            else foreach (var b in before) if (!b.isActiveAndEnabled) Call(b, "OnDisable", new object[0]);
        }

        internal static void EnabledChanged(Behaviour b, bool wasActive)
        {
            if (!(b is MonoBehaviour) || b.gameObject.isTemplate || !b.gameObject.activeInHierarchy) return;
            if (building != null && building.Contains(b.gameObject)) return;
            Awaken(b);
            if (b.isActiveAndEnabled && !wasActive) Call(b, "OnEnable", new object[0]);
            if (!b.isActiveAndEnabled && wasActive) Call(b, "OnDisable", new object[0]);
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.isTemplate || (building != null && building.Contains(go)) || !go.activeInHierarchy) return;
            Awaken(c);
            if (c is MonoBehaviour b && b.isActiveAndEnabled) Call(b, "OnEnable", new object[0]);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.Cast<Transform>().ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.SetParent(null, true);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (b.isActiveAndEnabled) Call(b, "OnDisable", new object[0]);
                if (c.awoken) Call(b, "OnDestroy", new object[0]);
                b.StopAllCoroutines();
                b.CancelInvoke();
            }
            c.destroyed = true;
        }

        public static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.isActiveAndEnabled).ToList();
        }

        /// <summary>One frame of the player loop, dt seconds long.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            foreach (var load in nextFrame.ToList()) { nextFrame.Remove(load); load(); }
            foreach (var op in operations.ToList())
                if (op.Tick()) operations.Remove(op);
            for (var pass = 0; pass < 10; pass++)
            {
                var fresh = Behaviours().Where(b => !b.started).ToList();
                if (fresh.Count == 0) break;
                foreach (var b in fresh) if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start", new object[0]); }
            }
            Guard(Physics.Triggers);
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "Update", new object[0]);
            foreach (var b in Behaviours())
            {
                foreach (var inv in b.invocations.Where(i => i.at <= Time.time).ToList())
                {
                    if (inv.repeat > 0) inv.at += inv.repeat; else b.invocations.Remove(inv);
                    if (b.isActiveAndEnabled) Call(b, inv.method, new object[0]);
                }
            }
            foreach (var b in Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.gameObject.activeInHierarchy).ToList())
                foreach (var co in b.coroutines.ToList())
                    if (!co.done && co.Ready()) Guard(co.Step);
            Guard(() => Frame?.Invoke());
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate", new object[0]);
            GUI.Drawn.Clear();
            // Called once per frame here; Unity calls OnGUI several times a frame, once for each
            // GUI event such as layout and repaint.
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "OnGUI", new object[0]);
            foreach (var d in doomed.Where(d => d.Value <= Time.time).ToList()) { doomed.Remove(d); DestroyNow(d.Key); }
            Input.NextFrame();
            Time.frameCount++;
        }

        public static void Run(float seconds, float fps = 30f)
        {
            var frames = (int)Math.Round(seconds * fps);
            for (var i = 0; i < frames; i++) Step(1f / fps);
        }

        /// <summary>The app in the background for the seconds: focus lost and paused, the real-time clock moved
        /// with no frames run, then paused no more and focused again.</summary>
        public static void Away(float seconds)
        {
            Message("OnApplicationFocus", false);
            Message("OnApplicationPause", true);
            Time.away += seconds;
            Message("OnApplicationPause", false);
            Message("OnApplicationFocus", true);
        }

        static void Message(string name, bool value) { foreach (var b in Behaviours()) Call(b, name, new object[] { value }); }

        internal static void Queue(AsyncOperation op) { operations.Add(op); }
        /// <summary>A scene asked for with SceneManager.LoadScene loads at the start of the next frame, as the engine does.</summary>
        internal static void LoadNextFrame(Action load) { nextFrame.Add(load); }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }

        public static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Calls a method by name, private ones too, as the engine sends its messages; null when absent.</summary>
        public static object Call(object target, string name, object[] args)
        {
            var type = target.GetType();
            var key = type.FullName + ":" + name + ":" + args.Length;
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length)
                        ?? t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && args.Length == 0 && x.GetParameters().All(p => p.IsOptional));
                methods[key] = m;
            }
            if (m == null) return null;
            var call = args.Length == 0 && m.GetParameters().Length > 0 ? m.GetParameters().Select(p => p.DefaultValue).ToArray() : args;
            try { return m.Invoke(target, call); }
            catch (Exception e) { Report(e); return null; }
        }

        /// <summary>Copies an object as Instantiate does: the whole hierarchy, with references inside it pointing at the copies.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)CopyPlain(original, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var outer = building; building = new List<GameObject>();
            var wasTemplate = BuildingTemplate; BuildingTemplate = false;
            List<GameObject> made;
            try
            {
                var root = CloneShape(sourceGo, map);
                root.name = sourceGo.name + "(Clone)";
                foreach (var pair in map.ToList()) if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                foreach (var pair in map.ToList()) if (pair.Key is Transform t) ((Transform)pair.Value).CopyFrom(t);
                if (parent != null) root.transform.SetParent(parent, false);
            }
            finally { made = building; building = outer; BuildingTemplate = wasTemplate; }
            if (outer != null) outer.AddRange(made); else Wake(made);
            return (Object)map[original];
        }

        static GameObject CloneShape(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            if (source.transform is RectTransform) MakeRect(go);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                copy.name = go.name;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
                CloneShape(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly HashSet<string> engineOwned = new HashSet<string> { "gameObject", "destroyed", "awoken", "started", "coroutines", "invocations", "id" };

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineOwned.Contains(f.Name) || f.Name.Contains("<gameObject>")) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate) return value;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object) return value;
            // A fresh empty event also drops the listeners set in the inspector, which Unity's
            // Instantiate copies along with the object.
            if (value is Events.UnityEvent) return Activator.CreateInstance(value.GetType()); // listeners added at run time are not copied
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                map[value] = copy;
                for (var i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                map[value] = copy;
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value.GetType().IsSerializable && !(value is IEnumerable)) return CopyPlain(value, map);
            return value;
        }

        static object CopyPlain(object value, Dictionary<object, object> map)
        {
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            map[value] = copy;
            for (var type = value.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.Name == "id" && type == typeof(Object) ? f.GetValue(copy) : CopyValue(f.GetValue(value), map));
            return copy;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// There is no allowSceneActivation, so the load always runs on the frame after progress
        /// reaches 0.9; Unity can hold it there.
        /// </summary>
        readonly Action load;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>
        /// A handler added after completion is never called here; Unity calls such a handler at
        /// once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal AsyncOperation(Action load) { this.load = load; Engine.Queue(this); }

        // A scene loads over a few frames: progress climbs to 0.9, then the scene activates.
        internal bool Tick()
        {
            if (progress < 0.9f) { progress = Math.Min(0.9f, progress + 0.3f); return false; }
            load();
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
            return true;
        }
    }

    public static class Time
    {
        // Kept in doubles, so that S seconds of frames read as S.
        static double scaled, unscaled;
        internal static double away;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)scaled; } }
        public static float unscaledTime { get { return (float)unscaled; } }
        /// <summary>Real time: the frames' time and the time the app spent in the background.</summary>
        public static float realtimeSinceStartup { get { return (float)(unscaled + away); } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // No cap here, so a long dt is used in full; Unity limits deltaTime to
            // Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            unscaled += dt;
            scaled += deltaTime;
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = 0; scaled = unscaled = away = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is false in a player built without the development option.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        static void Write(string kind, object message)
        {
            var line = kind + message;
            Engine.Log.Add(line);
            Engine.Output?.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }
}
