// Stand-in for Unity (UnityEngine): the object model. Objects, game objects, components, behaviours,
// transforms; Awake on add/instantiate/activation, Destroy at the end of the frame, Instantiate as a
// copy of the serialised fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool dead;
        [NonSerialized] string objName;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objName; }
            set { if (this is Component c) c.gameObject.name = value; else objName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.dead, bn = (object)b == null || b.dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && dead; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null && !obj.dead) Host.destroyQueue.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }

        /// <summary>Only Quaternion.identity is ever passed: the copy's rotation is zeroed.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, position);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return Find(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Find(typeof(T)).Cast<T>().ToArray(); }

        /// <summary>Scene objects only (never prefab assets), on active game objects.</summary>
        static IEnumerable<Object> Find(Type type)
        {
            foreach (var go in Host.objects.ToArray())
            {
                if (go.dead || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c.dead) yield return c;
            }
        }

        // ---- Instantiate: copies a hierarchy and its serialised field values ----

        static readonly object Keep = new object();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static Object Clone(Object original, Vector3? position)
        {
            // An object that is neither a game object nor a component gets a shallow memberwise
            // copy that shares every reference field, lists included, with the original. Unity
            // instead copies its serialised data.
            if (!(original is GameObject) && !(original is Component)) return (Object)original.MemberwiseClone();
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Host.holdAwake++;
            try
            {
                copy = CopyTree(source, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            }
            finally { Host.holdAwake--; }
            copy.name = source.name + "(Clone)";
            if (position != null)
            {
                copy.transform.localPosition = position.Value;
                copy.transform.localEulerAngles = Vector3.zero;
            }
            Host.Awaken(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.selfActive = source.selfActive;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.Attach(parent);
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = go.Add(c.GetType());
            foreach (var child in source.transform.children.ToArray()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Unity's serialisation rule: public fields (all fields of engine types), not static, readonly,
        /// [NonSerialized] or delegates.
        /// </summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            // Private fields of game types are skipped even when marked [SerializeField]. Unity
            // copies those too.
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || Host.IsEngine(t)))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                var v = CopyValue(f.GetValue(from), map, depth);
                if (v != Keep) f.SetValue(to, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object o) return map.TryGetValue(o, out mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            // A UnityEvent field gets a new empty event, so its persistent listeners are not
            // carried over. Unity's copy keeps them.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t, true);
            if (v is Array a)
            {
                var b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(CopyValue(x, map, depth));
                return l;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && depth < 10)
            {
                var n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Keep;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool asset, selfActive = true;

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every game object gets a RectTransform, where Unity gives a plain Transform to
            // objects outside UI. Casting any transform to RectTransform succeeds here.
            transform = new RectTransform { go = this };
            this.components.Add(transform);
            asset = Host.building > 0;
            if (!asset) Host.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get { return selfActive && (transform.parentT == null || transform.parentT.go.activeInHierarchy); }
        }

        /// <summary>An object that becomes active for the first time gets its Awakes.</summary>
        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            if (value) Host.Awaken(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = Add(type);
            if (c is MonoBehaviour b && activeInHierarchy) Host.Awake(b);
            return c;
        }

        internal Component Add(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b && !asset) Host.Register(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>Self included; inactive objects (and what is under them) only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !selfActive) return;
            foreach (var c in components) if (c is T t) found.Add(t);
            foreach (var child in transform.children) child.go.Collect(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Parents are searched whether they are active or not, unlike Unity, whose
            // GetComponentInParent skips inactive game objects by default.
            for (var t = transform; t != null; t = t.parentT)
            {
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: setting it calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal Host.Messages messages;

        /// <summary>Calls the named method (private ones too) after t seconds of scaled time.</summary>
        public void Invoke(string methodName, float time)
        {
            var m = Host.FindMethod(GetType(), methodName);
            if (m == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            else Host.invokes.Add(new Host.Invocation { owner = this, method = m, due = Time.time + time });
        }

        /// <summary>Cancels this behaviour's pending Invoke calls (not its coroutines).</summary>
        public void CancelInvoke() { Host.invokes.RemoveAll(i => i.owner == (object)this); }

        /// <summary>Runs the routine at once up to its first yield, then on the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (Host.Step(c)) Host.routines.Add(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Host.routines) if (c.owner == (object)this) c.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        Vector3 euler;

        public Transform parent { get { return parentT; } }

        public Vector3 localEulerAngles { get { return Normalize(euler); } set { euler = value; } }

        // World values ignore parent rotation and scale: nothing is drawn, positions only round-trip.
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Vector3 eulerAngles
        {
            get { return Normalize(parentT == null ? euler : parentT.eulerAngles + euler); }
            set { euler = parentT == null ? value : value - parentT.eulerAngles; }
        }

        /// <summary>Rotation order as Unity's (z, x, y): forward = Ry * Rx * (0, 0, 1).</summary>
        public Vector3 forward
        {
            get
            {
                var e = eulerAngles * (Mathf.PI / 180f);
                return new Vector3(Mathf.Sin(e.y) * Mathf.Cos(e.x), -Mathf.Sin(e.x), Mathf.Cos(e.y) * Mathf.Cos(e.x));
            }
        }

        /// <summary>
        /// Adds axis * angle to the local Euler angles, where Unity composes a rotation about the
        /// given local axis. The two agree for the z axis but not in general, for example x after a
        /// nonzero z.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) { euler = euler + axis * angle; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var p = position;
            var e = eulerAngles;
            Attach(parent);
            if (worldPositionStays)
            {
                position = p;
                eulerAngles = e;
            }
            Host.Awaken(go);
        }

        internal void Attach(Transform parent)
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = parent;
            if (parent != null) parent.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        static Vector3 Normalize(Vector3 v) { return new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)); }
        static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Independent stored values here, where in Unity offsetMax, sizeDelta and anchoredPosition
        /// are derived from one another and from the anchors.
        /// </summary>
        public Vector2 offsetMax { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is called on the new instance, unlike Unity.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }
}
