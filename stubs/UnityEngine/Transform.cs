// Stand-in for the Unity engine: Transform (local position, rotation and scale under a
// parent, world values through the parent chain, children) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        internal Transform Dup(Transform p)
        {
            var t = (Transform)MemberwiseClone();
            t.children = new List<Transform>();
            t._parent = p;
            p?.children.Add(t);
            return t;
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => _parent is null ? lp : _parent.TransformPoint(lp);
            set => lp = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? lr : _parent.rotation * lr;
            set => lr = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        /// <summary>
        /// lossyScale is internal here, while Unity's Transform makes it public.
        /// </summary>
        internal Vector3 lossyScale => _parent is null ? ls : Vector3.Scale(_parent.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;

        internal Vector3 TransformPoint(Vector3 v)
        {
            var p = lp + lr * Vector3.Scale(ls, v);
            return _parent is null ? p : _parent.TransformPoint(p);
        }
        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            var p = Quaternion.Inverse(lr) * ((_parent is null ? w : _parent.InverseTransformPoint(w)) - lp);
            return new Vector3(p.x / ls.x, p.y / ls.y, p.z / ls.z);
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        // Keeps the world position, rotation and scale, as Unity does.
        public void SetParent(Transform p)
        {
            Vector3 wp = position, s = lossyScale;
            var wr = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (p is not null && p.go.asset && !go.asset) PlayerLoop.MakeAsset(go);
            position = wp;
            rotation = wr;
            var ps = p is null ? Vector3.one : p.lossyScale;
            ls = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            go.Refresh();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// anchoredPosition is read and written as the local x and y with no anchors, unlike Unity,
        /// which measures it from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// The rect comes from sizeDelta and pivot alone; in Unity it also grows with the parent's
        /// size between the anchors.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
