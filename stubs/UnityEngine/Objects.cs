// Plain stand-in for the Unity engine's object model: Object (destroyed objects compare equal to
// null), GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform, and the
// Instantiate / Destroy / Find statics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string value) { objName = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return other is Object o && this == o;
        }
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
            => (T)Cloner.Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, false, true, position, rotation);

        /// <summary>Takes effect at the end of the frame (children with their parent).</summary>
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Transform t = go.transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.dontDestroy = true;
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindAll(type)) return o;
            return null;
        }
        public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true;
        internal bool dontDestroy;
        /// <summary>Set while the object is being destroyed: as in Unity, it is inactive during its OnDisable/OnDestroy.</summary>
        internal bool destroying;
        public int layer;
        /// <summary>
        /// Any string is accepted. Unity throws when a tag that is not defined in the project is
        /// assigned, and its FindGameObjectsWithTag also throws for such a tag, where this stub
        /// returns an empty array.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, new Transform()) { }
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            tr = transform;
            tr.go = this;
            components.Add(tr);
            Engine.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && !destroying && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform)) return MakeRect();
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
            return c;
        }

        /// <summary>Turns the plain Transform into a RectTransform, as adding one does in Unity.</summary>
        internal RectTransform MakeRect()
        {
            if (tr is RectTransform rt) return rt;
            var r = new RectTransform { go = this, parentT = tr.parentT, localPos = tr.localPos, localEuler = tr.localEuler, localScaleV = tr.localScaleV };
            r.children.AddRange(tr.children);
            foreach (Transform c in r.children) c.parentT = r;
            if (tr.parentT != null) tr.parentT.children[tr.parentT.children.IndexOf(tr)] = r;
            components[components.IndexOf(tr)] = r;
            tr.destroyed = true;
            tr = r;
            return r;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform c in tr.children)
            {
                T t = c.go.GetComponentInChildren<T>(includeInactive);
                if (t != null) return t;
            }
            return default;
        }
        /// <summary>Active objects only.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            CollectInChildren(list);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform c in tr.children) c.go.CollectInChildren(list);
        }

        /// <summary>Active objects only; "a/b" matches an object b whose parent is a.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                Transform t = go.tr;
                bool ok = true;
                for (int i = parts.Length - 1; i >= 0; i--)
                {
                    if (t == null || t.name != parts[i]) { ok = false; break; }
                    t = t.parentT;
                }
                if (ok && (!name.StartsWith("/") || t == null)) return go;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag => go.tag;
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        /// <summary>
        /// Walks up through every parent whatever its active state, whereas Unity's
        /// GetComponentInParent by default skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
            }
        }
    }

    /// <summary>Base of the game's scripts. Messages (Awake, Start, Update ...) are found by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.root == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Keeps local position, angles and scale; world values go through the parents
    /// (rotation about z only).</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos, localEuler, localScaleV = Vector3.one;

        internal Transform() { }

        public Vector3 localScale { get => localScaleV; set => localScaleV = value; }
        public Vector3 lossyScale => parentT == null ? localScaleV : Vector3.Scale(parentT.lossyScale, localScaleV);

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles
        {
            get => parentT == null ? localEuler : Wrap(parentT.eulerAngles + localEuler);
            set => localEuler = Wrap(parentT == null ? value : value - parentT.eulerAngles);
        }
        public Vector3 right => Rotate(Vector3.right, eulerAngles.z);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return position + Rotate(new Vector3(p.x * s.x, p.y * s.y, p.z * s.z), eulerAngles.z);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 d = Rotate(w - position, -eulerAngles.z);
            Vector3 s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }
        public void Translate(Vector3 translation) { position += Rotate(translation, eulerAngles.z); }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT) if (t == p) return true;
            return false;
        }

        /// <summary>By child names, "a/b/c" for deeper ones; finds inactive children too.</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent != null && (parent.destroyed || parent.IsChildOf(this))) return;
            Vector3 wp = position, we = eulerAngles, ws = lossyScale;
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                position = wp;
                eulerAngles = we;
                localScaleV = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Refresh(go);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        internal static Vector3 Rotate(Vector3 v, float degrees)
        {
            if (degrees == 0f) return v;
            double r = degrees * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }
        static Vector3 Wrap(Vector3 e) => new Vector3(Mathf.Repeat(e.x, 360f), Mathf.Repeat(e.y, 360f), Mathf.Repeat(e.z, 360f));
    }

    /// <summary>UI transform; anchoredPosition is the local x/y position.</summary>
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        internal Vector2 size = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPos.x, localPos.y);
            set => localPos = new Vector3(value.x, value.y, localPos.z);
        }
        public Vector2 sizeDelta { get => size; set => size = value; }
        /// <summary>
        /// Writes the size outright. Unity derives sizeDelta from the parent's rectangle and the
        /// anchors, so the two agree only when the anchors on that axis coincide.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) this.size.x = size; else this.size.y = size;
        }
    }

    /// <summary>Deep copy for Instantiate: the object tree, its components and their serialized
    /// fields, with references into the original re-pointed at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool stays, bool setPos, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // An Object that is neither a GameObject nor a Component fails this cast, while
            // Unity's Instantiate copies any Object, such as a ScriptableObject.
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            Engine.suppress++;
            try
            {
                copy = CloneTree(src, map);
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
                copy.name = src.name + "(Clone)";
                Transform ct = copy.tr, st = src.tr;
                if ((object)parent == null || parent.destroyed)
                {
                    ct.localPos = st.position;
                    ct.localEuler = st.eulerAngles;
                }
                else
                {
                    ct.parentT = parent;
                    parent.children.Add(ct);
                    if (stays) { ct.position = st.position; ct.eulerAngles = st.eulerAngles; }
                }
                if (setPos) { ct.position = pos; ct.eulerAngles = rot.eulerAngles; }
            }
            finally { Engine.suppress--; }
            Engine.Refresh(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            Transform t = src.tr is RectTransform sr ? new RectTransform { size = sr.size } : new Transform();
            var c = new GameObject(src.name, t) { activeSelfFlag = src.activeSelfFlag, tag = src.tag, layer = src.layer };
            t.localPos = src.tr.localPos;
            t.localEuler = src.tr.localEuler;
            t.localScaleV = src.tr.localScaleV;
            map[src] = c;
            map[src.tr] = t;
            foreach (Component comp in src.components)
            {
                if (comp is Transform) continue;
                var n = (Component)Activator.CreateInstance(comp.GetType(), true);
                n.go = c;
                if (n is Behaviour b) b.enabledFlag = ((Behaviour)comp).enabledFlag;
                c.components.Add(n);
                map[comp] = n;
            }
            foreach (Transform child in src.tr.children)
            {
                GameObject cc = CloneTree(child.go, map);
                cc.tr.parentT = t;
                t.children.Add(cc.tr);
            }
            return c;
        }

        static readonly Assembly stubs = typeof(Object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        /// <summary>Unity's rule: public or [SerializeField] fields of serializable types. Fields of
        /// the stand-ins' own types count whatever their access.</summary>
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            bool own = f.DeclaringType.Assembly == stubs;
            if (!own && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            // Every value type passes here. Unity serializes only primitives, enums, its own
            // built-in structs and structs marked [Serializable], so a plain struct field is
            // copied by this stub but left at its default by Unity.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null. Unity's serializer instead gives a null field of a
                // [Serializable] class a new instance in the copy.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case string _: return v;
                case Events.UnityEventBase e: return e.CloneFor(map);
                case Array a:
                {
                    Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return r;
                }
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var r = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) r.Add(CopyValue(e, map, depth + 1));
                    return r;
                }
            }
            Type t = v.GetType();
            // Past depth 7 the reference is shared with the original instead of copied. Unity
            // copies nested classes down to a depth limit of ten and leaves deeper ones out.
            if (t.IsValueType || depth > 7 || !IsSerializableType(t)) return v;
            // The copy is built without running a constructor, and its non-serialized fields take
            // the original's values. Unity runs the parameterless constructor, so such fields get
            // their initial values instead.
            object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, IsSerialized(f) ? CopyValue(f.GetValue(v), map, depth + 1) : f.GetValue(v));
            return copy;
        }

        internal static Delegate Repoint(Delegate d, Dictionary<Object, Object> map)
        {
            if (d.Target is Object o && map.TryGetValue(o, out Object n))
                return Delegate.CreateDelegate(d.GetType(), n, d.Method);
            return d;
        }
    }
}
