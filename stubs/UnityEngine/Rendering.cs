// Stand-in for Unity (the host engine): meshes, materials, textures, renderers, cameras and GUI labels (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored here; Unity's texture keeps them as its size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object { }
    public class AnimationClip : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader here, while Unity returns null when no shader of that name
        /// exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name; mainTexture = source.mainTexture; color = source.color;
            shader = source.shader; mainTextureScale = source.mainTextureScale;
        }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public Shader shader { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        internal int[] tris = new int[0];
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); RecalculateBounds(); } }
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        internal static Mesh Quad()
        {
            return new Mesh
            {
                name = "Quad",
                vertices = new[] { new Vector3(-.5f, -.5f, 0), new Vector3(.5f, .5f, 0), new Vector3(.5f, -.5f, 0), new Vector3(-.5f, .5f, 0) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) },
                triangles = new[] { 0, 1, 2, 1, 0, 3 }
            };
        }

        internal static Mesh Box()
        {
            Vector3[] v = new Vector3[8];
            for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) == 0 ? -.5f : .5f, (i & 2) == 0 ? -.5f : .5f, (i & 4) == 0 ? -.5f : .5f);
            return new Mesh
            {
                name = "Cube",
                vertices = v,
                uv = new Vector2[8],
                triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 }
            };
        }
    }

    public sealed class MeshFilter : Component
    {
        bool owned;
        public Mesh sharedMesh { get; set; }
        public Mesh mesh
        {
            get
            {
                if (!owned && !(sharedMesh is null))
                {
                    Mesh m = (Mesh)sharedMesh.Copy();
                    m.name = sharedMesh.name + " Instance";
                    sharedMesh = m;
                }
                owned = true;
                return sharedMesh;
            }
            set { sharedMesh = value; owned = true; }
        }
        internal override void OnCloned() { owned = false; }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        List<Material> mine = new List<Material>();
        public bool enabled { get; set; } = true;

        Material Own(int i)
        {
            Material m = mats[i];
            if (m is null || mine.Contains(m)) return m;
            m = new Material(m) { name = m.name + " (Instance)" };
            mine.Add(m);
            return mats[i] = m;
        }
        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
        public Material material { get { return mats.Length > 0 ? Own(0) : null; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); }
        }
        internal override void OnCloned() { mine = new List<Material>(); }

        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = f is null ? null : f.sharedMesh;
                if (m is null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = m.bounds, r = new Bounds(transform.TransformPoint(b.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    r.Encapsulate(transform.TransformPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return r;
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        bool custom;
        Matrix4x4 proj;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        /// <summary>
        /// Aspect is read-only here and always follows the screen size; Unity lets it be set.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public Matrix4x4 projectionMatrix
        {
            get { return custom ? proj : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { proj = value; custom = true; }
        }
        public void ResetProjectionMatrix() { custom = false; }

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.objects)
                {
                    if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
                    Camera c = g.GetComponent<Camera>();
                    if (!(c is null) && c.enabled) return c;
                }
                return null;
            }
        }

        // view space looks down -z (OpenGL), the camera's transform looks down +z
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector3 n = projectionMatrix.MultiplyPoint(new Vector3(l.x, l.y, -l.z));
            return new Vector3((n.x + 1) * 0.5f * Screen.width, (n.y + 1) * 0.5f * Screen.height, l.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            float nx = 2 * s.x / Screen.width - 1, ny = 2 * s.y / Screen.height - 1;
            Vector3 a = inv.MultiplyPoint(new Vector3(nx, ny, -1)), b = inv.MultiplyPoint(new Vector3(nx, ny, 1));
            Quaternion r = transform.rotation;
            Vector3 p = transform.position, wa = p + r * new Vector3(a.x, a.y, -a.z), wb = p + r * new Vector3(b.x, b.y, -b.z);
            return new Ray(wa, wb - wa);
        }
    }

    public static class GUI
    {
        /// <summary>
        /// The position is ignored and nothing is drawn; only the text is recorded, unlike Unity,
        /// which draws the label at that rectangle.
        /// </summary>
        public static void Label(Rect position, string text) { Host.GuiLabels.Add(text); }
    }
}
