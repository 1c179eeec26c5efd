// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// ScriptableObject): fake null after Destroy, deferred Destroy, activation, component lookup,
// Instantiate that copies a GameObject tree with its serialized fields, and finding live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum HideFlags { None = 0 }

    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { HeadlessPlayer.DestroyLater(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { HeadlessPlayer.DestroyNow(obj); }

        /// <summary>Scenes are only loaded additively, so nothing is unloaded that this could keep.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) { return ObjectCloner.Clone(original, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCloner.Clone(original, t =>
            {
                t.position = position;
                t.rotation = rotation;
            });
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectsOfType(typeof(T)).FirstOrDefault();
        }

        /// <summary>Live, active objects of the type; the array's element type is the type asked for.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            IEnumerable<Object> found = typeof(GameObject).IsAssignableFrom(type)
                ? HeadlessPlayer.SceneObjects().Where(g => g.activeInHierarchy).Cast<Object>()
                : HeadlessPlayer.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                    .Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).Cast<Object>();
            Object[] list = found.ToArray();
            Array result = Array.CreateInstance(type, list.Length);
            Array.Copy(list, result, list.Length);
            return (Object[])result;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Unity calls Awake and OnEnable on a ScriptableObject as CreateInstance makes it. Here
        /// the object is only constructed, and no messages are sent.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>Set on prefab roots the host builds: such trees are assets, outside the scene.</summary>
        internal bool isAsset;

        /// <summary>
        /// Any string can be stored as a tag here, and tag lookups only compare strings. Unity
        /// throws when a tag that is not defined in the project is assigned or passed to
        /// FindGameObjectWithTag.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            var t = new Transform();
            t.owner = this;
            components.Add(t);
            HeadlessPlayer.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool inScene { get { return !destroyed && !transform.root.gameObject.isAsset; } }
        internal bool live { get { return inScene && activeInHierarchy; } }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // Only the first type named by each RequireComponent is added here. Unity's attribute
            // can name up to three required types and adds each missing one.
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            ObjectCloner.FillSerializedDefaults(c, 0);
            components.Add(c);
            if (c is MonoBehaviour mb) HeadlessPlayer.Register(mb);
            HeadlessPlayer.RefreshActivation(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            HeadlessPlayer.RefreshActivation(this);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var mb in GetComponents<MonoBehaviour>()) HeadlessPlayer.Invoke(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            // Only the object's own name is compared, so a parent and child name joined by a slash
            // matches nothing here. Unity's Find follows such a path down the hierarchy.
            return HeadlessPlayer.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return HeadlessPlayer.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                HeadlessPlayer.RefreshActivation(owner);
            }
        }
    }

    /// <summary>Copies a GameObject tree as Unity's Instantiate does: every component, the serialized
    /// fields of the game's scripts (public or [SerializeField]), with references into the copied tree
    /// pointed at the copies. place, if given, sets where the copy stands; then Awake and OnEnable run
    /// on the copies before it returns.</summary>
    static class ObjectCloner
    {
        public static Object Clone(Object original, Action<Transform> place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(so.GetType());
                // Every instance field is copied by reference, including private and
                // non-serialized ones, so lists, arrays and nested objects stay shared with the
                // original. Unity clones a ScriptableObject through its serializer, which gives
                // the copy its own serialized data.
                foreach (var f in AllFields(so.GetType())) f.SetValue(copy, f.GetValue(so));
                copy.destroyed = false;
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            place?.Invoke(root.transform);
            HeadlessPlayer.RefreshActivation(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            map[from] = to;
            to.localPositionValue = from.localPositionValue;
            to.localScaleValue = from.localScaleValue;
            to.localRotation = from.localRotation;
            if (parent != null) to.AttachTo(parent);
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
                if (cc is MonoBehaviour mb) HeadlessPlayer.Register(mb);
            }
            foreach (Transform child in from.children) CopyTree(child.gameObject, to, map);
            return copy;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>The engine's own components keep all their state; the game's scripts keep what Unity serializes.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Namespace == "UnityEngine";
            foreach (var f in AllFields(from.GetType()))
            {
                Type declaring = f.DeclaringType;
                if (declaring == typeof(Object) || declaring == typeof(Component) || declaring == typeof(MonoBehaviour) || f.IsNotSerialized) continue;
                if (declaring == typeof(Behaviour) || engineType) { f.SetValue(to, Remap(f.GetValue(from), map)); continue; }
                if (!IsSerialized(f)) continue;
                object value;
                if (TryCopyValue(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
            }
        }

        /// <summary>As Unity's serializer leaves a new script: serialized strings, arrays, lists and
        /// [Serializable] objects that are still null are made empty.</summary>
        internal static void FillSerializedDefaults(object target, int depth)
        {
            if (depth > 7 || target.GetType().Namespace == "UnityEngine") return;
            foreach (var f in AllFields(target.GetType()).Where(IsSerialized))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    FillSerializedDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            return value is Object o && map.TryGetValue(o, out mapped) ? mapped : value;
        }

        static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null) return !typeof(Delegate).IsAssignableFrom(type);
            if (value is Object) { copy = Remap(value, map); return true; }
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return true;
            if (type.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element;
                    TryCopyValue(source.GetValue(i), type.GetElementType(), map, out element);
                    array.SetValue(element, i);
                }
                copy = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                Type elementType = type.GetGenericArguments()[0];
                foreach (var item in (IList)value)
                {
                    object element;
                    TryCopyValue(item, elementType, map, out element);
                    list.Add(element);
                }
                copy = list;
                return true;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                object instance = Activator.CreateInstance(value.GetType(), true);
                foreach (var f in AllFields(value.GetType()).Where(IsSerialized))
                {
                    object fieldValue;
                    if (TryCopyValue(f.GetValue(value), f.FieldType, map, out fieldValue)) f.SetValue(instance, fieldValue);
                }
                copy = instance;
                return true;
            }
            return false;
        }
    }
}
