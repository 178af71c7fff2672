// Stand-in for the Unity engine (UnityEngine): Transform hierarchy and poses. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => (object)parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = (object)parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => (object)parentT == null ? lr : parentT.rotation * lr;
            set => lr = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => (object)parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return (object)parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if ((object)parentT != null) p = parentT.InverseTransformPoint(p);
            var v = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 pos = position, sc = lossyScale;
            Quaternion rot = rotation;
            Host.ChangeHierarchy(go, () =>
            {
                parentT?.children.Remove(this);
                parentT = p;
                p?.children.Add(this);
            });
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            if ((object)p == null) ls = sc;
            else { var ps = p.lossyScale; ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z)); }
        }

        public Transform root { get { var t = this; while ((object)t.parentT != null) t = t.parentT; return t; } }
        public Transform GetChild(int index) =>
            index >= 0 && index < children.Count ? children[index] : throw new ArgumentOutOfRangeException(nameof(index), "'" + name + "' has no child " + index);
        // By path of child names; a leading "/" starts at the scene roots.
        public Transform Find(string path)
        {
            var t = this;
            bool fromRoot = path.StartsWith("/");
            foreach (var part in path.TrimStart('/').Split('/'))
            {
                var pool = fromRoot ? Host.objects.Where(g => (object)g.transform.parentT == null).Select(g => g.transform) : t.children;
                fromRoot = false;
                t = pool.FirstOrDefault(c => c.go.name == part);
                if ((object)t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void LookAt(Transform target)
        {
            var d = target.position - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        // About its own axes.
        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
    }
}
