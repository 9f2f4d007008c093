// Stand-in for Unity (the host engine): the transform tree and UI rect transforms.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();

        internal Transform() { }
        internal virtual void CopyFrom(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return par is null ? lp : par.TransformPoint(lp); }
            set { lp = par is null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par is null ? lr : par.rotation * lr; }
            set { lr = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par is null ? ls : Vector3.Scale(par.lossyScale, ls); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (!(par is null)) par.kids.Remove(this);
            par = p;
            if (!(p is null)) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = Div(ws, p is null ? Vector3.one : p.lossyScale);
            }
            Engine.Wake(go);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return par is null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!(par is null)) p = par.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }
        internal Vector3 InverseTransformVector(Vector3 v)
        {
            if (!(par is null)) v = par.InverseTransformVector(v);
            return Div(Quaternion.Inverse(lr) * v, ls);
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) { lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle); }

        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public void SetAsFirstSibling()
        {
            if (par is null) return;
            par.kids.Remove(this);
            par.kids.Insert(0, this);
        }
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform k in t.kids) if (k.go.name == part) { next = k; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This is simply the local position here; in Unity the two differ when the anchors or the
        /// parent's pivot are off centre.
        /// </summary>
        public Vector2 anchoredPosition { get { return lp; } set { lp = new Vector3(value.x, value.y, lp.z); } }
        /// <summary>
        /// Built from sizeDelta and pivot alone; Unity also adds the parent's size times the anchor
        /// spread, so this matches only when anchorMin equals anchorMax.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            RectTransform r = s as RectTransform;
            if (r is null) return;
            sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
        }
    }
}
