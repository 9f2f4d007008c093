// Stand-in for Unity (the host engine): the host's hooks (scene registry, frame loop, settings, input) and the engine's core.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static float DeltaTime = 0.05f;
        public static string DataFolder = Path.Combine(Path.GetTempPath(), "unity-standin");
        public static Action<string> Output = Console.WriteLine;
        public static bool QuitRequested;
        public static int ScreenWidth = 1280, ScreenHeight = 720;
        public static bool Mobile;
        public static Vector3 MousePosition;
        public static bool[] MouseButtons = new bool[3];
        public static float Scroll;
        public static HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static List<Touch> Touches = new List<Touch>();
        public static List<string> GuiLabels = new List<string>();
        public static string LastSound;
        public static IEnumerable<GameObject> Objects { get { return Engine.objects.ToArray(); } }

        public static void RegisterScene(string name, Action build)
        {
            int i = Engine.scenes.FindIndex(s => s.Key == name);
            KeyValuePair<string, Action> scene = new KeyValuePair<string, Action>(name, build);
            if (i < 0) Engine.scenes.Add(scene); else Engine.scenes[i] = scene;
        }
        public static void LoadScene(string name) { Engine.Load(name); }
        public static void Frame() { Engine.Frame(); }

        public static void Reset()
        {
            Engine.Clear();
            Engine.time = 0;
            Engine.frame = 0;
            Engine.level = -1;
            Engine.levelName = "";
            Engine.keysPrev.Clear();
            Engine.mousePrev = new bool[3];
            Engine.scroll = 0;
            DeltaTime = 0.05f;
            QuitRequested = false;
            ScreenWidth = 1280;
            ScreenHeight = 720;
            Mobile = false;
            MousePosition = Vector3.zero;
            MouseButtons = new bool[3];
            Scroll = 0;
            Keys = new HashSet<KeyCode>();
            Touches = new List<Touch>();
            GuiLabels = new List<string>();
            LastSound = null;
            Random.rng = new System.Random(1);
            PlayerPrefs.Forget();
        }
    }

    internal static class Engine
    {
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Object> built;
        internal static string pendingLevel, levelName = "";
        internal static int frame, level = -1;
        internal static float time, scroll;
        internal static HashSet<KeyCode> keysPrev = new HashSet<KeyCode>();
        internal static bool[] mousePrev = new bool[3];

        internal static bool Button(bool[] buttons, int i) { return buttons != null && i >= 0 && i < buttons.Length && buttons[i]; }

        // ---- lifecycle ----
        static MethodInfo Method(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }
        /// <summary>
        /// Script messages go through here, and within this class only Awake, Start, Update,
        /// LateUpdate and OnGUI are sent. Unity also sends others, such as FixedUpdate, OnEnable,
        /// OnDisable and OnDestroy.
        /// </summary>
        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return;
            // With DoNotWrapExceptions, an exception thrown by a script method leaves Frame or
            // Load unchanged, so the remaining scripts of that pass don't run. Unity logs the
            // exception and goes on with the other scripts.
            m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
        static void Awake(MonoBehaviour b) { b.awoken = true; Call(b, "Awake"); }

        internal static void Created(Object o)
        {
            MonoBehaviour b = o as MonoBehaviour;
            if (!(b is null)) behaviours.Add(b);
            if (built != null) built.Add(o);
            else if (!(b is null) && b.go.activeInHierarchy) Awake(b);
        }
        internal static void Wake(GameObject g) { if (built == null && g.activeInHierarchy) WakeTree(g); }
        static void WakeTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
                if (c is MonoBehaviour b && !b.awoken && !b.destroyed && g.activeInHierarchy) Awake(b);
            foreach (Transform k in g.tr.kids.ToArray()) if (k.go.active) WakeTree(k.go);
        }
        static bool Ready(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy; }

        internal static void Frame()
        {
            Host.GuiLabels.Clear();
            frame++;
            time += Host.DeltaTime;
            scroll = Host.Scroll;
            Host.Scroll = 0;
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour b in all) if (!b.started && Ready(b)) { b.started = true; Call(b, "Start"); }
            Pass(all, "Update");
            foreach (Coroutine c in routines.ToArray()) Resume(c);
            Pass(all, "LateUpdate");
            // OnGUI runs once per frame here. Unity calls it several times a frame, once for each
            // GUI event such as layout and repaint.
            Pass(all, "OnGUI");
            keysPrev = new HashSet<KeyCode>(Host.Keys);
            mousePrev = new bool[3];
            for (int i = 0; i < 3; i++) mousePrev[i] = Button(Host.MouseButtons, i);
            if (pendingLevel != null) Load(pendingLevel);
        }
        static void Pass(MonoBehaviour[] all, string message)
        {
            foreach (MonoBehaviour b in all) if (b.started && Method(b.GetType(), message) != null && Ready(b)) Call(b, message);
        }

        // ---- coroutines: yield null = next frame, yield a WWW = until it is done ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, frame = frame };
            routines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            if (c.routine.MoveNext())
            {
                c.wait = c.routine.Current;
            }
            else
            {
                c.done = true;
                routines.Remove(c);
            }
        }
        static void Resume(Coroutine c)
        {
            if (c.done || c.frame == frame) return;
            if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; routines.Remove(c); return; }
            // Only an unfinished WWW holds a coroutine back, and any other yielded value resumes
            // it on the next frame. Unity waits out a yielded timed wait and waits for a yielded
            // coroutine to finish.
            if (c.wait is WWW w && !w.isDone) return;
            Step(c);
        }

        // ---- scenes ----
        internal static void Clear()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.comps) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            pendingLevel = null;
            built = null;
        }

        internal static void Load(string name)
        {
            int i = scenes.FindIndex(s => s.Key == name);
            if (i < 0) throw new ArgumentException("Level '" + name + "' is not registered with Host.RegisterScene");
            Clear();
            level = i;
            levelName = name;
            List<Object> made = built = new List<Object>();
            try { scenes[i].Value(); }
            finally { built = null; }
            HashSet<object> seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (Object o in made)
                if (!o.destroyed && o.GetType().Assembly != typeof(Object).Assembly)
                    Defaults(o, o is MonoBehaviour ? typeof(MonoBehaviour) : typeof(ScriptableObject), seen, 0);
            foreach (Object o in made)
                if (o is MonoBehaviour b && !b.destroyed && !b.awoken && b.go.activeInHierarchy) Awake(b);
        }

        // ---- Unity serialization: null serialized fields get "", empty arrays and lists, new [Serializable] objects ----
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool Flat(Type t) { return !t.IsArray && !IsList(t); }
        static bool Storable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }
        static object Fresh(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 && Flat(t.GetElementType()) ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (IsList(t)) return Flat(t.GetGenericArguments()[0]) ? Activator.CreateInstance(t) : null;
            return Storable(t) ? Activator.CreateInstance(t, true) : null;
        }
        static void Defaults(object o, Type stop, HashSet<object> seen, int depth)
        {
            if (depth > 7 || !seen.Add(o)) return;
            for (Type t = o.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !f.IsPublic) continue;
                    object v = f.GetValue(o);
                    if (v == null)
                    {
                        v = Fresh(f.FieldType);
                        if (v == null) continue;
                        f.SetValue(o, v);
                    }
                    Type vt = v.GetType();
                    if (v is IList list && (vt.IsArray || IsList(vt)))
                    {
                        Type e = vt.IsArray ? vt.GetElementType() : vt.GetGenericArguments()[0];
                        if (!Storable(e)) continue;
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == null) list[i] = Activator.CreateInstance(e, true);
                            Defaults(list[i], null, seen, depth + 1);
                        }
                    }
                    else if (Storable(vt)) Defaults(v, null, seen, depth + 1);
                }
        }

        // ---- Destroy and Instantiate ----
        internal static void Destroy(Object o)
        {
            // Destruction here takes effect at once, so later scripts in the same pass already see
            // the object gone. Unity's Object.Destroy waits until after the current update loop. A
            // Transform is silently ignored here, whereas Unity refuses it with an error.
            if (o is null || o.destroyed || o is Transform) return;
            if (o is GameObject g)
            {
                if (!(g.tr.par is null)) g.tr.par.kids.Remove(g.tr);
                Kill(g);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.go.comps.Remove(c);
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            else o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Component c in g.comps)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            foreach (Transform k in g.tr.kids) Kill(k.go);
        }

        static Dictionary<object, object> Map() { return new Dictionary<object, object>(ReferenceEqualityComparer.Instance); }
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component oc ? oc.go : null);
            Dictionary<object, object> map = Map(), seen = Map();
            List<Component> made = new List<Component>();
            GameObject copy = CopyTree(src, null, map, made);
            copy.name = src.name + "(Clone)";
            copy.tr.position = place ? position : src.tr.position;
            copy.tr.rotation = place ? rotation : src.tr.rotation;
            foreach (Component c in made)
            {
                Fix(c, typeof(Component), map, seen);
                c.OnCloned();
                if (c is MonoBehaviour b)
                {
                    behaviours.Add(b);
                    if (built != null) built.Add(b);
                }
            }
            Wake(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> made)
        {
            GameObject g = s.tr is RectTransform ? new GameObject(s.name, typeof(RectTransform)) : new GameObject(s.name);
            g.tr.CopyFrom(s.tr);
            g.active = s.active;
            g.tag = s.tag;
            map[s] = g;
            map[s.tr] = g.tr;
            if (!(parent is null))
            {
                g.tr.par = parent;
                parent.kids.Add(g.tr);
            }
            foreach (Component c in s.comps)
            {
                if (c is Transform) continue;
                Component n = (Component)c.Copy();
                n.go = g;
                n.destroyed = false;
                if (n is MonoBehaviour b) b.awoken = b.started = false;
                g.comps.Add(n);
                map[c] = n;
                made.Add(n);
            }
            foreach (Transform k in s.tr.kids) CopyTree(k.go, g.tr, map, made);
            return g;
        }

        // after a memberwise copy: references into the copied hierarchy are remapped, arrays, lists and
        // [Serializable] objects are copied, UnityEvents are fresh
        static void Fix(object o, Type stop, Dictionary<object, object> map, Dictionary<object, object> seen)
        {
            for (Type t = o.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.FieldType.IsValueType) f.SetValue(o, CopyValue(f.GetValue(o), map, seen));
        }
        static object CopyValue(object v, Dictionary<object, object> map, Dictionary<object, object> seen)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            object r;
            if (v is Object) return map.TryGetValue(v, out r) ? r : v;
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType(), true);
            if (seen.TryGetValue(v, out r)) return r;
            Type t = v.GetType();
            if (v is Array a && a.Rank == 1)
            {
                Array n = (Array)a.Clone();
                seen[v] = n;
                if (!t.GetElementType().IsValueType) for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(n.GetValue(i), map, seen), i);
                return n;
            }
            if (IsList(t))
            {
                IList n = (IList)Activator.CreateInstance(t);
                seen[v] = n;
                foreach (object e in (IList)v) n.Add(CopyValue(e, map, seen));
                return n;
            }
            if (!Storable(t)) return v;
            object s = memberwise.Invoke(v, null);
            seen[v] = s;
            Fix(s, null, map, seen);
            return s;
        }
    }
}
