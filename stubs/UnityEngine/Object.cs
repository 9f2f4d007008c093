// Stand-in for Unity (the host engine): objects, game objects, components, scripts and their attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Dead(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object Copy() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static Object Instantiate(Object original) { return Engine.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, true, position, rotation); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                if (g is T t) found.Add(t);
                foreach (Component c in g.comps) if (c is T tc) found.Add(tc);
            }
            return found.ToArray();
        }
    }

    public enum PrimitiveType { Sphere, Cube, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true;
        internal Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag that
        /// is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (tr.par is null || tr.par.go.activeInHierarchy); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return tr;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            c.OnAdd();
            Engine.Created(c);
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in comps) if (c is T t) return t; return default(T); }
        public T GetComponentInChildren<T>() { List<T> l = new List<T>(); Collect(l, false, true); return l.Count > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { List<T> l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray(); }

        void Collect<T>(List<T> list, bool inactive, bool first)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (Component c in comps) if (c is T t) { list.Add(t); if (first) return; }
            foreach (Transform k in tr.kids) { k.go.Collect(list, inactive, first); if (first && list.Count > 0) return; }
        }

        /// <summary>
        /// Only exact names match here, whereas Unity's GameObject.Find also accepts a
        /// slash-separated hierarchy path.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            // A Sphere gets the box mesh and no collider in this stub, whereas Unity builds a
            // sphere mesh with a SphereCollider.
            Mesh mesh = type == PrimitiveType.Quad ? Mesh.Quad() : Mesh.Box();
            g.AddComponent<MeshFilter>().sharedMesh = mesh;
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material("Default-Diffuse");
            if (type == PrimitiveType.Quad) g.AddComponent<MeshCollider>().sharedMesh = mesh;
            else if (type == PrimitiveType.Cube) g.AddComponent<BoxCollider>();
            return g;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public Renderer renderer { get { return go.renderer; } }
        public Camera camera { get { return go.camera; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        internal virtual void OnAdd() { }
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only stores the flag here; Unity also calls OnEnable or OnDisable on the
        /// script.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T o = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Created(o);
            return o;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public sealed class HideInInspector : Attribute { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
