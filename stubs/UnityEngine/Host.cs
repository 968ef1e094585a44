// Stand-in for the Unity engine (UnityEngine): the player loop that the engine runs. The host program
// (the Player) registers scene builders, sets the screen and input and steps the frames through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class Host
    {
        // Raised once a frame after every Update and LateUpdate (the tween library advances on it).
        public static event Action OnFrame;
        public static bool quitRequested;
        internal static bool loading;

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>(), started = new HashSet<Behaviour>(), enabledCalled = new HashSet<Behaviour>();
        static string pendingScene;
        internal static string activeScene = "";

        class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;
        public static void LoadScene(string name) => pendingScene = name;

        // The asset that a prefab stands for: kept out of the scene, never updated, only cloned.
        public static T MakePrefab<T>(T obj) where T : Object
        {
            var go = obj as GameObject ?? (obj as Component).gameObject;
            go.transform.SetParent(null, false);
            Unroot(go);
            go.asset = true;
            return obj;
        }

        public static void RunRuntimeInitializers(Assembly assembly)
        {
            foreach (var m in assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) Call(null, m);
        }

        public static void Step(float dt)
        {
            Time.Advance(dt);
            var behaviours = Behaviours().ToList();
            foreach (var b in behaviours)
                if (b && b.isActiveAndEnabled && awoken.Contains(b) && started.Add(b)) Send(b, "Start");
            foreach (var b in behaviours)
                if (b && b.isActiveAndEnabled && started.Contains(b)) Send(b, "Update");
            foreach (var inv in invocations.ToList())
            {
                if (!inv.owner) { invocations.Remove(inv); continue; }
                if (Time.time < inv.time) continue;
                if (inv.repeat > 0) inv.time += inv.repeat; else invocations.Remove(inv);
                Send(inv.owner, inv.method);
            }
            foreach (var c in coroutines.ToList()) c.Advance();
            foreach (var b in behaviours)
                if (b && b.isActiveAndEnabled && started.Contains(b)) Send(b, "LateUpdate");
            try { OnFrame?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var d in pendingDestroy.ToList())
                if (Time.time >= d.time) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            if (pendingScene != null) SwitchScene();
        }

        static void SwitchScene()
        {
            var name = pendingScene; pendingScene = null;
            // The current scene's objects are destroyed before the name is looked up, so an
            // unknown name leaves only persistent objects in this stub, unlike Unity, which logs
            // the error and keeps the current scene.
            foreach (var go in roots.ToList()) if (!go.persistent) DestroyNow(go);
            if (!builders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            activeScene = name;
            loading = true;
            try { build(); } finally { loading = false; }
            foreach (var go in roots.ToList()) if (go.activeInHierarchy) Activate(go, true);
        }

        public static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(r => r.transform.Walk()).Select(t => t.gameObject);
        static IEnumerable<Behaviour> Behaviours() => SceneObjects().SelectMany(g => g.components.OfType<Behaviour>());

        internal static void Register(GameObject go) => roots.Add(go);
        internal static void Unroot(GameObject go) => roots.Remove(go);
        internal static void Root(GameObject go) { if (!go.asset && !roots.Contains(go)) roots.Add(go); }
        internal static List<Transform> RootTransforms(GameObject go) => roots.Select(r => r.transform).ToList();

        internal static void ComponentAdded(Component c)
        {
            if (!loading && c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b, true);
        }
        internal static void HierarchyActivated(GameObject go, bool active)
        {
            if (!loading) Activate(go, active);
        }
        static void Activate(GameObject go, bool active)
        {
            foreach (var t in go.transform.Walk().ToList())
                if (t.gameObject.activeInHierarchy == active)
                    foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                        if (active) Wake(b, true);
                        else if (enabledCalled.Remove(b)) Send(b, "OnDisable");
            if (!active) coroutines.RemoveAll(c => !c.owner || !c.owner.gameObject.activeInHierarchy);
        }
        static void Wake(Behaviour b, bool enable)
        {
            if (awoken.Add(b)) Send(b, "Awake");
            if (enable && b && b.enabled && b.gameObject.activeInHierarchy && enabledCalled.Add(b)) Send(b, "OnEnable");
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || !awoken.Contains(b) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b, true);
            else if (enabledCalled.Remove(b)) Send(b, "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            // A Transform passed here falls to the last branch and is only marked destroyed in
            // this stub, unlike Unity, which refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.Walk().Reverse().ToList())
                {
                    foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                }
                if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform)) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (enabledCalled.Remove(b)) Send(b, "OnDisable");
                if (awoken.Remove(b)) Send(b, "OnDestroy");
                started.Remove(b);
            }
            c.destroyed = true;
        }

        // Calls a life-cycle or message method by name; an exception is logged and the frame goes on.
        public static void Send(Component target, string method)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = target.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            // A Start that returns IEnumerator only has its enumerator created here and never run,
            // unlike Unity, which runs such a Start as a coroutine.
            if (m != null) Call(target, m);
        }
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static object Call(object target, MethodInfo m)
        {
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static Coroutine AddCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            c.Advance();
            if (!c.done) coroutines.Add(c);
            return c;
        }
        internal static void CoroutineDone(Coroutine c) => coroutines.Remove(c);

        // Object.Instantiate: clones the tree with its components; serialized fields are copied and references
        // to objects inside the cloned tree point at their clones.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy;
            try { copy = CloneTree(srcGo, map); }
            finally { loading = wasLoading; }
            copy.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (!loading && copy.activeInHierarchy) Activate(copy, true);
            return map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.SetActive(src.activeSelf);
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.CopyFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1)) { var cc = go.AddComponent(c.GetType()); map[c] = cc; }
            foreach (var child in src.transform.children.ToList())
            {
                var cg = CloneTree(child.gameObject, map);
                Unroot(cg);
                cg.transform.parentRef = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
            for (var t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool engine = t.Assembly == typeof(Host).Assembly;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
                }
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase e: return e.CloneFor(map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, map, engine));
                    return list;
            }
            var type = v.GetType();
            if (type.IsValueType || engine || !type.IsSerializable || type.IsSubclassOf(typeof(Delegate))) return v;
            var copy = Activator.CreateInstance(type, true);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, engine));
            return copy;
        }

        // Saves what the engine keeps when the program ends.
        public static void Shutdown() => PlayerPrefs.Save();
    }

    public partial class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// A method name that isn't found is skipped without a message by Send in this stub, unlike
        /// Unity, which logs an error for it.
        /// </summary>
        public void Invoke(string method, float time) => Host.AddInvoke(this, method, time, 0);
        public void InvokeRepeating(string method, float time, float repeatRate) => Host.AddInvoke(this, method, time, repeatRate);
        public void CancelInvoke() => Host.CancelInvoke(this, null);
        public void CancelInvoke(string method) => Host.CancelInvoke(this, method);
        /// <summary>
        /// On an inactive object this stub starts the coroutine and keeps advancing it, unlike
        /// Unity, which logs an error and does not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.AddCoroutine(this, routine);
    }

    // A coroutine goes on once a frame (the game only yields null).
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Advance()
        {
            bool moved = false;
            try { moved = owner && routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!moved) { done = true; Host.CoroutineDone(this); }
        }
    }
}
