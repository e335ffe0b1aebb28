// Stand-in for Unity (UnityEngine): objects, components, behaviours, coroutines and the host's frame loop; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal bool m_Destroyed;
        readonly int m_Id = ++s_NextId;
        string m_Name = "";
        public virtual string name { get => m_Name; set => m_Name = value; }
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object o) => o is Object x ? ReferenceEquals(this, x) : o == null && m_Destroyed;
        public override int GetHashCode() => m_Id;
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive when another scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineHost.All().Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<T>()).Where(c => c).ToArray();
        /// <summary>
        /// Destruction takes effect at once here, so the object already compares equal to null
        /// right after this call; Unity delays the actual destruction until after the current
        /// frame's update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyTree(true);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c) { c.gameObject.m_Components.Remove(c); c.Kill(); }
            else obj.m_Destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Copy(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copy(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Copy(original, parent, false, (position, rotation));
        public static Object Instantiate(Object original) => Copy(original, null, false, null);

        static Object Copy(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? at)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            var copy = srcGo.CloneTree(map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            var t = copy.transform;
            if (parent != null) t.SetParent(parent, worldStays);
            else if (!at.HasValue) at = (srcGo.transform.position, srcGo.transform.rotation);
            if (at.HasValue) { t.position = at.Value.Item1; t.rotation = at.Value.Item2; }
            copy.Refresh();
            return map[original];
        }

        // Fields Instantiate copies: like Unity's serialization, public or [SerializeField] ones of the game's classes
        // (not readonly, dictionaries or delegates); every non-[NonSerialized] field of the engine's own components.
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] FieldsOf(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) { list.Add(f); continue; }
                    var ft = f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(ft)
                        && !(ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>))) list.Add(f);
                }
            return s_Fields[type] = list.ToArray();
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsOf(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case ICopiedOnInstantiate c: return c.CopyForInstantiate();
                case Array a:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Remap(e, map));
                    return nl;
            }
            return v;
        }
    }

    interface ICopiedOnInstantiate { object CopyForInstantiate(); }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Placeholder;
        bool m_ActiveSelf = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, whereas a new Unity GameObject
            // starts with a plain Transform.
            var t = new RectTransform();
            t.Attach(this);
            m_Components.Add(t);
            EngineHost.s_Objects.Add(this);
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Refresh();
        }

        // Brings the awake/enabled state of every behaviour below this object in line with activeInHierarchy.
        internal void Refresh()
        {
            bool active = activeInHierarchy;
            foreach (var c in m_Components.ToArray()) if (c is Behaviour b && !c.m_Destroyed) b.Sync(active);
            foreach (var ch in transform.m_Children.ToArray()) if (!ch.m_Destroyed) ch.gameObject.Refresh();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_Components.Add(c);
            if (c is Behaviour b) b.Sync(activeInHierarchy);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            // Unity returns null when no such component is attached; on a placeholder object made
            // by Find or FindGameObjectWithTag this stub instead adds the component and returns
            // it.
            if (m_Placeholder && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface) return AddComponent(type);
            return null;
        }
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        /// <summary>
        /// Unity returns null when no active object has this name; this stub instead creates and
        /// returns a placeholder object with that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.All()) if (go.name == name && go.activeInHierarchy) return go;
            // A scene's root placeholder stands beside the earlier ones, not on them.
            float x = 10f * EngineHost.s_Objects.Count(g => g.m_Placeholder && g.transform.parent == null);
            return new GameObject(name) { m_Placeholder = true, transform = { localPosition = new Vector3(x, 0, 0) } };
        }
        /// <summary>
        /// Unity returns null when no active object carries the tag, and throws for a tag that is
        /// not defined; this stub instead creates a placeholder object named after the tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineHost.All()) if (go.tag == tag && go.activeInHierarchy) return go;
            return new GameObject(tag) { tag = tag, m_Placeholder = true };
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, m_Placeholder = m_Placeholder, m_ActiveSelf = m_ActiveSelf };
            map[this] = copy;
            var t = copy.transform;
            t.CopyFrom(transform);
            map[transform] = t;
            foreach (var c in m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(copy);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                copy.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in transform.m_Children)
            {
                var cc = ch.gameObject.CloneTree(map);
                cc.transform.SetParentRaw(t);
            }
            return copy;
        }

        internal void DestroyTree(bool detach)
        {
            foreach (var ch in transform.m_Children.ToArray()) ch.gameObject.DestroyTree(false);
            foreach (var c in m_Components.ToArray()) c.Kill();
            if (detach) transform.SetParentRaw(null);
            EngineHost.s_Objects.Remove(this);
            m_Destroyed = true;
        }
    }

    public class Component : Object
    {
        GameObject m_GameObject;
        internal virtual void Attach(GameObject go) => m_GameObject = go;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        internal virtual void Kill() => m_Destroyed = true;
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true, m_Awake, m_On, m_Started;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (!m_Destroyed) Sync(gameObject.activeInHierarchy); }
        }
        public bool isActiveAndEnabled => m_On;

        internal void Sync(bool active)
        {
            if (active && !m_Awake)
            {
                m_Awake = true;
                EngineHost.Register(this);
                EngineHost.Send(this, "Awake");
                if (m_Destroyed) return;
            }
            bool on = active && m_Enabled && m_Awake;
            if (on == m_On) return;
            m_On = on;
            if (on) EngineHost.Send(this, "OnEnable");
            else
            {
                if (!active && this is MonoBehaviour mb) mb.StopAllCoroutines();
                EngineHost.Send(this, "OnDisable");
            }
        }

        internal override void Kill()
        {
            if (m_Destroyed) return;
            if (m_On) { m_On = false; EngineHost.Send(this, "OnDisable"); }
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
            if (m_Awake) EngineHost.Send(this, "OnDestroy");
            EngineHost.Unregister(this);
            m_Destroyed = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            var m = EngineHost.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineHost.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName) => EngineHost.s_Routines.ForEach(r => { if (r.Owner == this && r.Method == methodName) r.Done = true; });
        public void StopAllCoroutines() => EngineHost.s_Routines.ForEach(r => { if (r.Owner == this) r.Done = true; });
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal string Method;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int Frame;
        internal bool Done;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Advanced by the step lengths passed to EngineHost.Step, not by the real clock as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Prints to the console exactly as Log does; Unity records the message as an error entry.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine(e);
    }

    // Host side (not Unity's): the example, the tests and the other stand-ins drive the engine through it.
    public static class EngineHost
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        public static event Action Resetting;
        public static event Action<float> Frame;

        internal static IEnumerable<GameObject> All()
        {
            var stack = new Stack<Transform>(s_Objects.Where(g => g.transform.parent == null).Select(g => g.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        public static void Reset()
        {
            foreach (var go in s_Objects.Where(g => g.transform.parent == null).ToArray()) Object.Destroy(go);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Routines.Clear();
            Input.Clear();
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Resetting?.Invoke();
        }

        public static void Step(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.frameCount++;
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_On && !b.m_Started && !b.m_Destroyed) { b.m_Started = true; Send(b, "Start"); }
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_On && b.m_Started && !b.m_Destroyed) Send(b, "Update");
            foreach (var r in s_Routines.ToArray()) if (!r.Done && r.Frame != Time.frameCount) Resume(r);
            s_Routines.RemoveAll(r => r.Done);
            foreach (var h in Frame?.GetInvocationList() ?? new Delegate[0])
                try { ((Action<float>)h)(Time.deltaTime); } catch (Exception e) { Debug.LogException(e); }
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_On && b.m_Started && !b.m_Destroyed) Send(b, "LateUpdate");
            Input.EndFrame();
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in s_Behaviours.ToArray()) if (b.m_On) Send(b, "OnApplicationPause", paused);
        }
        public static void SendApplicationQuit()
        {
            foreach (var b in s_Behaviours.ToArray()) if (b.m_On) Send(b, "OnApplicationQuit");
        }
        public static void SetMouse(bool pressed, Vector3 position) => Input.Set(pressed, position);
        // How many listeners the game's code added to a button's event (what a tap would call).
        public static int ListenerCount(UnityEngine.Events.UnityEventBase unityEvent) => unityEvent.ListenerCount;

        // Placeholder art for c's inspector fields. Each field's object(s) sit in a blank holder "<field> Root" under
        // c's object, as prefab art sits in its own container (GoPanelForm hides Go.transform.parent).
        public static void FillInspectorFields(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    var ft = f.FieldType;
                    var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                    var v = f.GetValue(c);
                    Transform holder = null;
                    object Art(Type type, string name)
                    {
                        if (type == typeof(Sprite)) return new Sprite { name = name };
                        if (type == typeof(Material)) return new Material((Shader)null) { name = name };
                        holder = holder ?? c.transform.MakeChild(f.Name + " Root").transform;
                        var go = holder.MakeChild(name);
                        return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
                    }
                    if (IsArt(ft))
                    {
                        if (v == null || v is Object o && !o) f.SetValue(c, Art(ft, f.Name));
                    }
                    else if (et != null && IsArt(et) && (v == null || ((ICollection)v).Count == 0))
                    {
                        var items = Enumerable.Range(0, 3).Select(i => Art(et, f.Name + i)).ToArray();
                        if (ft.IsArray) { var a = Array.CreateInstance(et, 3); items.CopyTo(a, 0); f.SetValue(c, a); }
                        else { var l = (IList)(v ?? Activator.CreateInstance(ft)); foreach (var x in items) l.Add(x); f.SetValue(c, l); }
                    }
                }
        }

        static bool IsArt(Type t) => t == typeof(GameObject) || t == typeof(Sprite) || t == typeof(Material) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract;

        internal static void Register(Behaviour b) => s_Behaviours.Add(b);
        internal static void Unregister(Behaviour b) => s_Behaviours.Remove(b);

        internal static MethodInfo FindMethod(Type type, string name, int maxArgs)
        {
            if (s_Methods.TryGetValue((type, name + maxArgs), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= maxArgs).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return s_Methods[(type, name + maxArgs)] = m;
        }

        // Unity-style message: a method of that name (any access) taking the given arguments; exceptions are logged.
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            var m = FindMethod(b.GetType(), message, args.Length);
            if (m == null || m.GetParameters().Length != args.Length) return;
            try
            {
                if (m.Invoke(b, args) is IEnumerator e && b is MonoBehaviour mb) StartRoutine(mb, e, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var r = new Coroutine { Owner = owner, Method = method, Frame = Time.frameCount };
            if (routine == null) { r.Done = true; return r; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                r.Done = true;
                return r;
            }
            r.Stack.Push(routine);
            s_Routines.Add(r);
            Resume(r);
            return r;
        }

        static void Resume(Coroutine r)
        {
            while (!r.Done)
            {
                switch (r.Wait)
                {
                    case float until when Time.time < until: return;
                    case Coroutine inner when !inner.Done: return;
                }
                r.Wait = null;
                if (r.Owner.m_Destroyed) { r.Done = true; return; }
                var top = r.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); r.Done = true; return; }
                if (!more)
                {
                    r.Stack.Pop();
                    if (r.Stack.Count == 0) r.Done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: r.Wait = Time.time + w.Seconds; return;
                    case Coroutine inner: r.Wait = inner; if (!inner.Done) return; break;
                    case IEnumerator e: r.Stack.Push(e); break;
                    default: return;
                }
            }
        }
    }
}
