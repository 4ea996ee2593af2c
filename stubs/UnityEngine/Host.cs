// Stand-in for the Unity 4 player loop: the host API that tests and the example drive
// (reset, scene builders, resources, frames, taps), plus the lifecycle messages sent by
// reflection, coroutines, Destroy, Instantiate and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int building, prefab;
        static string pendingLevel;
        static AsyncOperation pendingOp;

        /// <summary>Scene names by build index (Application.LoadLevel(int)).</summary>
        public static readonly List<string> Levels = new List<string>();
        /// <summary>Every line the game logged (Debug.Log*, print), and the exceptions its scripts threw.</summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool Echo;
        /// <summary>Scene names the game asked to load, in order.</summary>
        public static readonly List<string> LoadRequests = new List<string>();

        /// <summary>Empties the world: objects, scenes, resources, time, input, network, prefs cache.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); destroyQueue.Clear(); builders.Clear(); resources.Clear(); Levels.Clear();
            Log.Clear(); Errors.Clear(); LoadRequests.Clear();
            building = prefab = 0; pendingLevel = null; pendingOp = null;
            // Random always restarts from seed 1, so runs repeat; the Unity player seeds it
            // differently on each launch.
            Time.Reset(); Application.Reset(); Input.Reset(); GUI.Reset(); Random.InitState(1);
            Physics.Reset(); Network.Reset(); Screen.width = 1024; Screen.height = 768;
            QualitySettings.currentLevel = QualityLevel.Good; Handheld.Movies.Clear();
            PreviewLabs.PlayerPrefs.Reload();
        }

        /// <summary>Registers the builder of a scene; its build index is its place in Levels.</summary>
        public static void Scene(string name, Action build)
        {
            builders[name] = build;
            if (!Levels.Contains(name)) Levels.Add(name);
        }
        public static void Resource(string path, Object asset) { resources[path.Trim('/')] = asset; }

        /// <summary>Builds a prefab: objects made inside get no Awake and are not in the scene.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            prefab++;
            try
            {
                var go = new GameObject(name);
                if (build != null) build(go);
                return go;
            }
            finally { prefab--; }
        }

        /// <summary>Loads a scene now, as the player does at start.</summary>
        public static void LoadScene(string name)
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.persistent) DestroyNow(g);
            Application.loadedLevelName = name;
            Application.loadedLevel = Levels.IndexOf(name);
            Time.LevelLoaded();
            building++;
            try { Action b; if (builders.TryGetValue(name, out b)) b(); }
            finally { building--; }
            AwakePending();
            SendAll("OnLevelWasLoaded", Application.loadedLevel);
        }

        internal static void RequestLoad(string name, AsyncOperation op = null)
        {
            LoadRequests.Add(name);
            Debug.Log("LoadLevel " + name);
            pendingLevel = name; pendingOp = op;
        }

        /// <summary>Runs frames of dt seconds each (scaled by Time.timeScale).</summary>
        public static void Step(int frames = 1, float dt = 1f / 30f)
        {
            for (int i = 0; i < frames; i++) Frame(dt);
        }
        /// <summary>Runs frames until the condition holds or the limit passes; true if it held.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 3000, float dt = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(dt); }
            return condition();
        }

        static void Frame(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (var mb in Behaviours())
                if (mb.awoken && !mb.started && mb.enabled && Alive(mb)) { mb.started = true; Send(mb, "Start"); }
            if (Time.deltaTime > 0f)
            {
                // FixedUpdate and the physics step run exactly once per frame, using the frame's
                // scaled delta time as their step, while Unity runs them at the fixed timestep,
                // zero or more times a frame.
                Tick("FixedUpdate");
                Physics.Step(Time.deltaTime);
                RunRoutines(typeof(WaitForFixedUpdate));
            }
            Physics.MouseEvents();
            Tick("Update");
            RunInvokes();
            RunRoutines(null);
            Tick("LateUpdate");
            Camera.PreCull();
            GUI.BeginFrame();
            Tick("OnGUI");
            GUI.EndFrame();
            RunRoutines(typeof(WaitForEndOfFrame));
            Network.Pump();
            foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            objects.RemoveAll(g => g.destroyed);
            // An async load is held while its operation does not allow activation, as in Unity.
            if (pendingLevel != null && (pendingOp == null || pendingOp.allowSceneActivation))
            {
                string level = pendingLevel; var op = pendingOp;
                pendingLevel = null; pendingOp = null;
                LoadScene(level);
                if (op != null) op.done = true;
            }
        }

        /// <summary>A per-frame message, to the started and enabled scripts of active objects.</summary>
        static void Tick(string name)
        {
            foreach (var mb in Behaviours()) if (mb.started && mb.enabled && Alive(mb)) Send(mb, name);
        }

        /// <summary>A message to every awoken script in the scene (level loaded, pause, quit, network events).</summary>
        internal static void SendAll(string name, object arg = null)
        {
            foreach (var mb in Behaviours().ToArray()) if (mb.awoken) Send(mb, name, arg);
        }

        static bool Alive(Component c) { return !c.destroyed && c.go != null && !c.go.destroyed && c.go.inScene && c.go.activeInHierarchy; }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToArray().Where(g => !g.destroyed && g.inScene)
                .SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(m => !m.destroyed);
        }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && g.inScene); }
        internal static IEnumerable<Component> SceneComponents(Type t)
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents(t));
        }

        internal static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            foreach (var g in SceneObjects())
            {
                if (g.name != parts[0] || (name.StartsWith("/") && g.transform.parent != null)) continue;
                if (parts.Length == 1) { if (g.activeInHierarchy) return g; continue; }
                Transform t = g.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t;
                try { t = a.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name); }
                catch (ReflectionTypeLoadException) { continue; }
                if (t != null) return t;
            }
            return null;
        }

        // ---- lifecycle ----
        internal static void Created(GameObject go)
        {
            go.inScene = prefab == 0;
            if (go.inScene) objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || building > 0 || !c.go.inScene || !c.go.activeInHierarchy) return;
            Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void AwakePending()
        {
            if (building > 0) return;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.inScene && g.activeInHierarchy)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (!go.inScene || building > 0) return;
            foreach (var g in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
            {
                if (g != go && !g.activeSelf) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (active) { if (!mb.awoken) Wake(mb); else if (mb.enabled) Send(mb, "OnEnable"); }
                    else if (mb.awoken)
                    {
                        if (mb.enabled) Send(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            string key = t.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(i => i.Name == name && i.GetParameters().Length <= 1).OrderBy(i => i.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Sends a message as Unity does: the method may be private, with or without its parameter.</summary>
        public static bool Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg != null || !ps[0].ParameterType.IsValueType ? arg : Activator.CreateInstance(ps[0].ParameterType) };
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator) StartRoutine(mb, (IEnumerator)r, name);
            }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
            catch (ArgumentException e) { Fail(e); }
            return true;
        }

        static void Fail(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string method)
        {
            var c = new Coroutine { owner = owner, method = method, root = e };
            c.stack.Push(e);
            owner.routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    object cur = top.Current;
                    if (cur is IEnumerator) { c.stack.Push((IEnumerator)cur); continue; }
                    if (cur is WaitForSeconds) cur = Time.time + ((WaitForSeconds)cur).seconds;
                    c.waiting = cur;
                    return;
                }
            }
            catch (Exception e) { Fail(e); }
            c.done = true;
            c.owner.routines.Remove(c);
        }

        static void RunRoutines(Type phase)
        {
            foreach (var mb in Behaviours().ToArray())
                foreach (var c in mb.routines.ToArray())
                {
                    if (c.done || !Alive(mb)) { c.done = true; mb.routines.Remove(c); continue; }
                    object w = c.waiting;
                    bool ready;
                    if (phase != null) ready = w != null && w.GetType() == phase;
                    else if (w == null || w is WaitForFixedUpdate) ready = w == null;
                    else if (w is float) ready = Time.time >= (float)w - 1e-5f;
                    else if (w is WWW) ready = ((WWW)w).isDone;
                    else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
                    else if (w is Coroutine) ready = ((Coroutine)w).done;
                    else ready = !(w is WaitForEndOfFrame);
                    if (ready) Advance(c);
                }
        }

        static void RunInvokes()
        {
            foreach (var mb in Behaviours().ToArray())
                foreach (var inv in mb.invokes.ToArray())
                {
                    if (!Alive(mb) || inv.Value[0] > Time.time) continue;
                    if (inv.Value[1] < 0) mb.invokes.Remove(inv); else inv.Value[0] += Math.Max(inv.Value[1], 1e-4f);
                    Send(mb, inv.Key);
                }
        }

        // ---- Destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) Remove(c);
                go.destroyed = true;
                go.transform.SetParentKeepLocal(null);
                return;
            }
            var comp = obj as Component;
            if (comp != null) { if (comp is Transform) DestroyNow(comp.go); else { Remove(comp); comp.go.components.Remove(comp); } return; }
            obj.destroyed = true;
        }

        static void Remove(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && mb.awoken && c.go.inScene)
            {
                if (mb.enabled && c.go.activeInHierarchy) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        internal static void Quit()
        {
            // Only OnApplicationQuit is sent and the scene is left as it is; when the Unity player
            // quits it also destroys the objects, so OnDisable and OnDestroy follow there.
            SendAll("OnApplicationQuit");
        }

        /// <summary>Sends OnApplicationPause(paused) to every script, as the player does.</summary>
        public static void Pause(bool paused)
        {
            SendAll("OnApplicationPause", paused);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject root;
            try { root = CopyTree(srcGo, map, null); }
            finally { building--; }
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, false);
            root.name = srcGo.name + "(Clone)";
            root.transform.localPosition = pos ?? srcGo.transform.position;
            root.transform.localRotation = rot ?? srcGo.transform.rotation;
            root.transform.localScale = srcGo.transform.localScale;
            // Only the copy wakes now: other scene objects still waiting (Instantiate inside an
            // Awake while a scene loads) wake in their turn, as in Unity.
            if (building == 0)
                foreach (var g in map.Values.OfType<GameObject>())
                    if (!g.destroyed && g.inScene && g.activeInHierarchy)
                        foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst.activeSelfFlag = src.activeSelfFlag;
            map[src] = dst; map[src.transform] = dst.transform;
            dst.transform.SetParentKeepLocal(parent);
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                dst.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children) CopyTree(child.gameObject, map, dst.transform);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = all || t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (t == typeof(Component))) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    // Values the serializer would skip, such as dictionaries or classes not marked
                    // Serializable, come back from Remap as the same reference, so the clone
                    // shares them; Unity leaves such fields at the clone's own initial values.
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static bool Own(Type t, object owner)
        {
            return t.Assembly == typeof(Object).Assembly || (owner != null ? t.Assembly == owner.GetType().Assembly : !t.Assembly.GlobalAssemblyCache && t.Assembly != typeof(object).Assembly);
        }

        /// <summary>As Unity's serializer does, a script's serialized strings, arrays, lists and
        /// serializable classes are never null.</summary>
        internal static void InitSerialized(object o)
        {
            for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(o) != null) continue;
                    if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (!ft.IsValueType && !typeof(Object).IsAssignableFrom(ft) && ft.IsSerializable && !ft.IsAbstract && Own(ft, o)
                             && ft.GetConstructor(Type.EmptyTypes) != null && ft != o.GetType())
                        f.SetValue(o, Activator.CreateInstance(ft));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            var o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            var arr = v as Array;
            if (arr != null)
            {
                var a = (Array)arr.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) l.Add(Remap(x, map));
                return l;
            }
            if (!type.IsValueType && type.IsSerializable && Own(type, null))
            {
                var copy = Activator.CreateInstance(type);
                CopyFields(v, copy, map, true);
                return copy;
            }
            return v;
        }
    }
}
