// Stand-in for Unity (the host engine): colliders and ray casts against them (no simulation).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // slab test in the collider's local space; the ray parameter is the same there as in world space
        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 s = transform.lossyScale;
            if (s.x == 0 || s.y == 0 || s.z == 0) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformVector(ray.direction);
            Vector3 h = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f, min = center - h, max = center + h;
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                t0 = Math.Max(t0, Math.Min(a, b));
                t1 = Math.Min(t1, Math.Max(a, b));
            }
            distance = t0;
            return t0 <= t1 && t0 >= 0;
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override void OnAdd() { MeshFilter f = GetComponent<MeshFilter>(); if (!(f is null)) sharedMesh = f.sharedMesh; }

        internal override bool Hit(Ray ray, out float distance)
        {
            distance = float.PositiveInfinity;
            if (sharedMesh is null) return false;
            Vector3[] w = new Vector3[sharedMesh.verts.Length];
            for (int i = 0; i < w.Length; i++) w[i] = transform.TransformPoint(sharedMesh.verts[i]);
            int[] t = sharedMesh.tris;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                float d;
                if (Triangle(ray, w[t[i]], w[t[i + 1]], w[t[i + 2]], out d) && d < distance) distance = d;
            }
            return distance < float.PositiveInfinity;
        }

        // Moller-Trumbore, both faces
        static bool Triangle(Ray r, Vector3 a, Vector3 b, Vector3 c, out float t)
        {
            t = 0;
            Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(r.direction, e2);
            float det = Vector3.Dot(e1, p);
            // Back faces count as hits here, while Unity's ray casts ignore mesh back faces unless
            // Physics.queriesHitBackfaces is set.
            if (Math.Abs(det) < 1e-9f) return false;
            Vector3 s = r.origin - a, q = Vector3.Cross(s, e1);
            float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(r.direction, q) / det;
            if (u < 0 || u > 1 || v < 0 || u + v > 1) return false;
            t = Vector3.Dot(e2, q) / det;
            return t >= 0;
        }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in here; Unity's hit also carries the point, normal and
        /// distance.
        /// </summary>
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        // the nearest hit
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.PositiveInfinity;
            bool found = false;
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.comps)
                {
                    Collider col = c as Collider;
                    float d;
                    if (col is null || !col.enabled || !col.Hit(ray, out d) || d > nearest) continue;
                    nearest = d;
                    hitInfo = new RaycastHit { collider = col };
                    found = true;
                }
            }
            return found;
        }
    }
}
