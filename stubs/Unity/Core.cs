// Stand-in for the Unity engine: objects, the GameObject/Transform hierarchy and the component lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Builds the type part from the short type name, so a GameObject prints as "Cube
        /// (GameObject)", unlike Unity, which uses the full type name and prints "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static Object Instantiate(Object original, Transform parent)
        {
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var copy = Cloner.Clone(source, parent);
            return original is Component oc ? copy.GetComponents<Component>()[source.components.IndexOf(oc)] : copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj) EngineLoop.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only components are gathered before the type filter, so asking for GameObject here gives
        /// an empty array, unlike Unity, which returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            EngineLoop.roots.ToList().SelectMany(r => r.GetComponentsInChildren<Component>(includeInactive)).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        internal bool active = true;

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            AddInternal(typeof(Transform));
            if (inScene) EngineLoop.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null ? EngineLoop.roots.Contains(this) : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Lifecycle.ActivationChanged(this, !was);
        }

        internal Component AddInternal(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = AddInternal(typeof(T));
            if (activeInHierarchy) Lifecycle.Wake(c);
            return (T)c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeSelf) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Matches the whole name against each object's own name and does not walk '/' paths,
        /// unlike Unity's GameObject.Find, which treats a name containing '/' as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineLoop.roots.ToList().Where(r => r.activeSelf).SelectMany(r => r.GetComponentsInChildren<Transform>(false))
                .Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public new string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentTransform;
        public Vector3 localPosition, localScale = Vector3.one, localEulerAngles;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void SetAsLastSibling()
        {
            // A root object has no parent list here, so the call does nothing for it, unlike
            // Unity, which moves a root to the end of the scene's root order.
            var list = parentTransform != null ? parentTransform.children : null;
            if (list != null) { list.Remove(this); list.Add(this); }
        }
        /// <summary>
        /// Both overloads add to the stored Euler angles, unlike Unity, which composes a true
        /// rotation; the results agree only for turns about a single axis.
        /// </summary>
        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
        public void Rotate(Vector3 axis, float angle) => localEulerAngles += axis * angle;

        /// <summary>
        /// worldPositionStays is ignored and the local position, scale and angles are kept as they
        /// are, unlike Unity, which by default adjusts them so the world pose does not change.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else EngineLoop.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else EngineLoop.roots.Add(gameObject);
            if (was != gameObject.activeInHierarchy) Lifecycle.ActivationChanged(gameObject, !was);
        }

        // Unity's Find: a direct child by name, or a path of names joined by '/'.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject.activeInHierarchy && this is MonoBehaviour mb && Lifecycle.awoken.Contains(mb))
                    Lifecycle.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected internal set; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            EngineLoop.coroutines.Add(co);
            EngineLoop.Step(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in EngineLoop.coroutines.Where(c => c.owner == (object)this)) co.done = true;
        }

        public void Invoke(string methodName, float time) =>
            EngineLoop.invokes.Add((this, methodName, Time.time + time));
    }

    // Calls the messages that Unity sends to a MonoBehaviour, found by name whatever their access.
    static class Lifecycle
    {
        internal static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        internal static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        internal static object Call(MonoBehaviour mb, string message)
        {
            for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return Invoke(mb, m);
            }
            return null;
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m)
        {
            try { return m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (awoken.Add(mb)) Call(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        // The behaviours whose activity follows go's: those below it through objects that are active themselves.
        static IEnumerable<MonoBehaviour> Affected(GameObject go) =>
            go.components.OfType<MonoBehaviour>().Concat(go.transform.children.Where(c => c.gameObject.activeSelf).SelectMany(c => Affected(c.gameObject)));

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (var mb in Affected(go).ToList())
            {
                // Coroutines are stopped here only for behaviours that are enabled and awoken,
                // unlike Unity, which stops a behaviour's coroutines whenever its GameObject is
                // deactivated.
                if (nowActive) Wake(mb);
                else if (mb.enabled && awoken.Contains(mb))
                {
                    Call(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
        }
    }

    // Copies a GameObject hierarchy as Instantiate does: serialized fields are copied, references into the
    // original hierarchy point into the copy.
    static class Cloner
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(source, map, parent == null);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            if (parent != null) copy.transform.AttachSilently(parent);
            if (copy.activeInHierarchy) Lifecycle.ActivationChanged(copy, true);
            return copy;
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map, bool inScene)
        {
            var copy = new GameObject(source.name, false);
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            var t = copy.transform;
            t.localPosition = source.transform.localPosition; t.localScale = source.transform.localScale; t.localEulerAngles = source.transform.localEulerAngles;
            foreach (var c in source.components.Skip(1)) map[c] = copy.AddInternal(c.GetType());
            foreach (var child in source.transform.children)
            {
                var cc = Copy(child.gameObject, map, false);
                cc.transform.AttachSilently(t);
            }
            if (inScene) EngineLoop.roots.Add(copy);
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                // Only Object references, generic lists, value types, strings and nulls are
                // carried over; arrays and nested [Serializable] class fields keep what the new
                // component's constructor gave them, unlike Unity's Instantiate, which copies
                // those as well.
                var value = f.GetValue(from);
                if (value is Object o) f.SetValue(to, map.TryGetValue(o, out var mapped) ? mapped : o);
                else if (value is IList list && f.FieldType.IsGenericType)
                {
                    var newList = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (var item in list) newList.Add(item is Object io && map.TryGetValue(io, out var m) ? m : item);
                    f.SetValue(to, newList);
                }
                else if (value == null || f.FieldType.IsValueType || value is string) f.SetValue(to, value);
            }
        }
    }

    static class HierarchyExtensions
    {
        internal static void SetActiveSilently(this GameObject go, bool value) => go.active = value;
        internal static void AttachSilently(this Transform child, Transform parent)
        {
            child.parentTransform = parent;
            parent.children.Add(child);
        }
    }

    // The player's frame loop: Start, Update, coroutines, Invoke and the end-of-frame Destroy.
    public static class EngineLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double lastFrame;

        internal static string pendingScene;

        public static void Frame()
        {
            if (pendingScene != null)
            {
                UnloadScene();
                Layout.LoadScene(pendingScene);
                pendingScene = null;
            }
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)(now - lastFrame);
            Time.time += Time.deltaTime;
            lastFrame = now;

            var live = roots.ToList().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(false)).Where(m => m.enabled).ToList();
            foreach (var mb in live.Where(m => !m.destroyed && Lifecycle.started.Add(m)))
                if (Lifecycle.Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            foreach (var mb in live.Where(m => !m.destroyed && m.isActiveAndEnabled))
                Lifecycle.Call(mb, "Update");

            foreach (var co in coroutines.ToList()) if (!co.done) Step(co);
            coroutines.RemoveAll(c => c.done);

            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.target) inv.target.GetType().GetMethod(inv.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(inv.target, null);
            }

            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
        }

        internal static void Step(Coroutine co)
        {
            if (co.owner.destroyed) { co.done = true; return; }
            switch (co.waitingOn)
            {
                case WaitForSeconds _ when Time.time < co.resumeAt: return;
                case AsyncOperation op when !op.isDone: return;
                case Coroutine inner when !inner.done: return;
            }
            co.waitingOn = null;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; break;
                }
                co.waitingOn = top.Current;
                return;
            }
            co.done = true;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Lifecycle.ActivationChanged(go, false);
                foreach (var c in go.GetComponentsInChildren<Component>(true)) Kill(c);
                foreach (var t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                // A Transform is removed like any other component here, unlike Unity, which
                // refuses to destroy a Transform and logs an error.
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled && Lifecycle.awoken.Contains(mb)) Lifecycle.Call(mb, "OnDisable");
                Kill(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (Lifecycle.awoken.Remove(mb)) Lifecycle.Call(mb, "OnDestroy");
                Lifecycle.started.Remove(mb);
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        // Destroys every object of the scene except those kept with DontDestroyOnLoad.
        internal static void UnloadScene()
        {
            foreach (var root in roots.Where(r => !r.keepOnLoad).ToList()) DestroyNow(root);
            invokes.RemoveAll(i => !i.target);
        }
    }
}
