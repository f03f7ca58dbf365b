// Stands in for Unity's Transform and RectTransform: the parent/child tree and local/world position,
// rotation and scale composed through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        Transform _parent;
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = new Vector3(1f, 1f, 1f);

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public int childCount { get { return _children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return _children[index]; }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = Norm(value); } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : Mul(_parent.rotation, _localRotation); }
            set { localRotation = _parent == null ? value : Mul(Inverse(_parent.rotation), Norm(value)); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = _parent == null ? new Vector3(1f, 1f, 1f) : _parent.lossyScale;
                return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = _localPosition + Rotate(_localRotation, new Vector3(point.x * _localScale.x, point.y * _localScale.y, point.z * _localScale.z));
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = (_parent == null ? point : _parent.InverseTransformPoint(point)) - _localPosition;
            v = Rotate(Inverse(_localRotation), v);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || p == _parent) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            GameObject go = gameObject;
            if (p != null && p.gameObject._asset) foreach (GameObject g in go.Hierarchy()) g._asset = true;
            if (go.InScene && wasActive != go.activeInHierarchy) Lifecycle.ActiveChanged(go, !wasActive);
        }

        public Transform Find(string n)
        {
            // Matches only direct children by exact name, whereas Unity's Find also takes a path
            // such as "a/b" and walks down through the named children.
            foreach (Transform c in _children) if (c.name == n) return c;
            return null;
        }
        public Transform FindChild(string n) { return Find(n); }
        /// <summary>
        /// An object with no parent is left where it is, unlike Unity, which moves a root object to
        /// the start or end of the scene's root objects.
        /// </summary>
        public void SetAsFirstSibling() { if (_parent != null) { _parent._children.Remove(this); _parent._children.Insert(0, this); } }
        public void SetAsLastSibling() { if (_parent != null) { _parent._children.Remove(this); _parent._children.Add(this); } }

        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            float h = angle * 0.5f, s = Mathf.Sin(h);
            Vector3 a = axis.normalized;
            localRotation = Mul(_localRotation, new Quaternion(a.x * s, a.y * s, a.z * s, Mathf.Cos(h)));
        }

        internal void CopyLocalsFrom(Transform t)
        {
            _localPosition = t._localPosition;
            _localRotation = t._localRotation;
            _localScale = t._localScale;
        }

        // AddComponent<RectTransform>() turns the object's Transform into a RectTransform, as in Unity.
        internal void ReplaceWith(Transform t)
        {
            t.CopyLocalsFrom(this);
            t._parent = _parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = t;
            foreach (Transform c in _children) { c._parent = t; t._children.Add(c); }
            gameObject.SetTransform(t);
            _destroyed = true;
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        static Quaternion Norm(Quaternion q) { return q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f ? Quaternion.identity : q; }
        static Quaternion Inverse(Quaternion q) { q = Norm(q); return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            a = Norm(a); b = Norm(b);
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                                  a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            q = Norm(q);
            Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), new Quaternion(-q.x, -q.y, -q.z, q.w));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// The anchors, offsets and size are plain stored values with no layout behind them, so
        /// setting one never changes another, unlike Unity, where offsetMin, offsetMax, anchors and
        /// sizeDelta are derived from each other.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        // Pivot at the centre.
        public Rect rect { get { return new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y); } }
    }
}
