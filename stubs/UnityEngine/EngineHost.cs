// Stand-in for the Unity engine: EngineHost, the lifecycle and frame loop (messages, coroutines, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static bool Loading;
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Assembly Stubs = typeof(EngineHost).Assembly;
        static int _depth;
        static bool _inFrame, _endOfFrame;
        // the host's own calls while Loading only register; inside Wake/Frame (game code) objects wake as in Unity
        static bool CanWake => !Loading || _depth > 0;

        public static IEnumerable<GameObject> SceneObjects => _objects.Where(g => !g._destroyed && !g._asset).ToList();

        public static void MarkPrefab(GameObject root) { foreach (var g in Tree(root)) g._asset = true; }

        public static void Wake(GameObject root)
        {
            _depth++;
            try { Activate(root); }
            finally { _depth--; }
        }

        public static void Frame(float deltaTime)
        {
            _depth++;
            _inFrame = true;
            try
            {
                // what a click or a host call destroyed between frames is gone before this frame's game code runs
                RunDestroys();
                Time.Advance(deltaTime);
                StandInDevice.BeginFrame();
                foreach (var c in Live())
                    if (c._enabledCalled && !c._started && !c._destroyed)
                    {
                        c._started = true;
                        if (Send(c, "Start") is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                    }
                // Each frame sends only Start, Update and LateUpdate, with no FixedUpdate step,
                // while Unity's player loop also sends FixedUpdate.
                foreach (var c in Live()) if (c._started && c._enabledCalled && !c._destroyed) Send(c, "Update");
                Resume(false);
                foreach (var a in Live().OfType<Animator>()) if (a._enabledCalled && !a._destroyed) a.Tick(Time.deltaTime);
                foreach (var c in Live()) if (c._started && c._enabledCalled && !c._destroyed) Send(c, "LateUpdate");
                _endOfFrame = true;
                Resume(true);
                RunDestroys();
                StandInDevice.EndFrame();
            }
            finally
            {
                _depth--;
                _inFrame = _endOfFrame = false;
            }
        }

        public static void Reset()
        {
            _depth++;
            try
            {
                foreach (var go in _objects.ToArray())
                    if (!go._destroyed && !go._asset && go._transform._parent is null) DestroyNow(go);
            }
            finally { _depth--; }
            foreach (var go in _objects) { go._destroyed = true; foreach (var c in go._components) c._destroyed = true; }
            _objects.Clear();
            _coroutines.Clear();
            _destroys.Clear();
            Time.Reset();
            AudioSource.played.Clear();
            Debug.errors.Clear();
            PlayerPrefs.Unload();
        }

        static List<Component> Live() => _objects.Where(g => !g._destroyed && !g._asset).SelectMany(g => g._components).ToList();

        static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g) { list.Add(g); foreach (var t in g._transform._children) Walk(t._gameObject); }
            Walk(root);
            return list;
        }

        // ---- messages ----

        internal static object Send(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { Default(m.GetParameters()[0].ParameterType) }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        // most derived declaration on the class or its bases, any visibility; a one-argument form is accepted (animation events)
        static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            const BindingFlags F = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, F, null, Type.EmptyTypes, null)
                    ?? t.GetMethods(F).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1);
            return _methods[(type, name)] = m;
        }

        // ---- activation ----

        static void Activate(GameObject go)
        {
            if (go._asset || go._destroyed || !go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray()) WakeComponent(c);
            foreach (var t in go._transform._children.ToArray()) Activate(t._gameObject);
        }

        static void WakeComponent(Component c)
        {
            if (c._destroyed || !c._gameObject.activeInHierarchy) return;
            if (!c._awoken) { c._awoken = true; Send(c, "Awake"); }
            if (!c._destroyed && !c._enabledCalled && (!(c is Behaviour b) || b._enabled) && c._gameObject.activeInHierarchy)
            {
                c._enabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c._enabledCalled) { c._enabledCalled = false; Send(c, "OnDisable"); }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var t in go._transform._children.ToArray()) Deactivate(t._gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was && !now) Deactivate(go);
            else if (!was && now && CanWake) Activate(go);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go._activeSelf == value) return;
            bool was = go.activeInHierarchy;
            go._activeSelf = value;
            ActiveChanged(go, was);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b._enabled == value) return;
            b._enabled = value;
            if (!value)
            {
                if (b._enabledCalled) { b._enabledCalled = false; Send(b, "OnDisable"); }
            }
            else if (CanWake && !b._gameObject._asset) WakeComponent(b);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            return c;
        }

        internal static void OnAdded(Component c)
        {
            if (CanWake && !c._gameObject._asset) WakeComponent(c);
        }

        // Unity's serializer creates these even without an initializer
        internal static void FillNulls(Object o)
        {
            for (var t = o.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || ft == typeof(AnimationCurve)
                             || typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract)
                        f.SetValue(o, Activator.CreateInstance(ft));
                }
        }

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                                            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner._gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = owner, _routine = routine };
            c._stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c == null) return;
            c._stopped = true;
            _coroutines.Remove(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in _coroutines.Where(c => c._owner == owner && c._routine == routine).ToList()) StopCoroutine(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines.Where(c => ReferenceEquals(c._owner, owner)).ToList()) StopCoroutine(c);
        }

        // runs the coroutine until its next wait; nested enumerators run inline, as in Unity
        static void Step(Coroutine c)
        {
            while (!c._stopped && !c._done)
            {
                var top = c._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); StopCoroutine(c); return; }
                if (c._stopped) return;
                if (!more)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c._stack.Push(nested); continue; }
                if (y is Coroutine co && co._done) continue;
                c._wait = y;
                c._frame = y is WaitForEndOfFrame && _inFrame && !_endOfFrame ? Time.frameCount : Time.frameCount + 1;
                c._until = y is WaitForSeconds w ? Time.time + w._seconds : 0;
                return;
            }
        }

        // a coroutine waiting for this one resumes at once
        static void Finish(Coroutine c)
        {
            c._done = true;
            _coroutines.Remove(c);
            foreach (var w in _coroutines.Where(w => w._wait == c).ToList()) if (!w._stopped) Step(w);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToArray())
            {
                if (c._stopped || c._done) continue;
                bool ready = c._wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame && Time.frameCount >= c._frame,
                    _ when endOfFrame => false,
                    Coroutine co => co._done,
                    WaitForSeconds _ => Time.frameCount >= c._frame && Time.time >= c._until,
                    _ => Time.frameCount >= c._frame,
                };
                if (ready) Step(c);
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.Dead(obj)) _destroys.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var due = _destroys.Where(d => d.time <= Time.time).ToList();
                if (due.Count == 0) return;
                _destroys.RemoveAll(d => d.time <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var tree = Tree(go);
                    if (go.activeInHierarchy) Deactivate(go);
                    foreach (var g in tree)
                        foreach (var c in g._components.ToArray())
                            if (c._awoken && !c._destroyed) Send(c, "OnDestroy");
                    go._transform._parent?._children.Remove(go._transform);
                    go._transform._parent = null;
                    foreach (var g in tree)
                    {
                        g._destroyed = true;
                        foreach (var c in g._components)
                        {
                            c._destroyed = true;
                            if (c is MonoBehaviour mb) StopCoroutines(mb);
                        }
                    }
                    _objects.RemoveAll(g => g._destroyed);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c._enabledCalled) { c._enabledCalled = false; Send(c, "OnDisable"); }
                    if (c is MonoBehaviour b) StopCoroutines(b);
                    if (c._awoken) Send(c, "OnDestroy");
                    c._destroyed = true;
                    c._gameObject._components.Remove(c);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Send(copy, "Awake"); Send(copy, "OnEnable"); }
                return copy;
            }
            var src = original as GameObject ?? ((Component)original)._gameObject;
            var root = CloneTree(src, map);
            foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            root.name = src.name + "(Clone)";
            var rt = root._transform;
            if (Object.Dead(parent)) parent = null;
            Vector3 wp = pos ?? src._transform.position;
            Quaternion wr = rot ?? src._transform.rotation;
            if (parent != null) { rt._parent = parent; parent._children.Add(rt); }
            if (pos.HasValue || worldStays) { rt.position = wp; rt.rotation = wr; }
            if (CanWake) Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src._transform is RectTransform) { tag = src.tag, layer = src.layer };
            go._activeSelf = src._activeSelf;
            map[src] = go;
            map[src._transform] = go._transform;
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var copy = CreateComponent(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                map[c] = copy;
            }
            foreach (var ch in src._transform._children)
            {
                var cg = CloneTree(ch._gameObject, map);
                cg._transform._parent = go._transform;
                go._transform._children.Add(cg._transform);
            }
            return go;
        }

        // game classes: Unity's rules (public or [SerializeField], serializable type); stand-in classes: every field not [NonSerialized]
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool loose = t.Assembly == Stubs;
                    if (!loose && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !IsSerializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, loose, depth));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool loose, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate d: return Remap(d, map);
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType && t.Assembly == Stubs) return v;
            if (depth > 10) return loose ? v : null;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, loose, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) r.Add(CopyValue(e, map, loose, depth + 1));
                return r;
            }
            if (!IsSerializable(t)) return loose ? v : null;
            object copy = t.IsValueType ? v
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate r = null;
            foreach (var inv in d.GetInvocationList())
                r = Delegate.Combine(r, inv.Target is Object o && map.TryGetValue(o, out var m)
                    ? Delegate.CreateDelegate(d.GetType(), m, inv.Method) : inv);
            return r;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (e != null) return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(e);
            if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Assembly == Stubs;
        }
    }
}
