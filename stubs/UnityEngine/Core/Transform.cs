// Stand-in for the Unity engine (not Unity's code): Transform (the parent/child tree with local and
// world position, rotation and scale) and RectTransform (the UI layout rectangle, kept as state).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Transform stores only its local position, rotation and scale. World values are computed
    /// on every read by walking up _Parent, and the world setters convert the value back into local
    /// space through the parent. SetParent reads the world pose first, lets Runtime.Reparent move
    /// the object between child lists, and then writes that pose back when asked to. The local
    /// setters mark hasChanged. RectTransform keeps its layout values as plain fields and derives
    /// rect from the parent's rect, or from the screen size when the parent is not a RectTransform.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform _Parent;
        internal readonly List<Transform> _Children = new List<Transform>();
        Vector3 _LocalPosition = Vector3.zero;
        Quaternion _LocalRotation = Quaternion.identity;
        Vector3 _LocalScale = Vector3.one;

        public Transform parent { get { return _Parent; } set { SetParent(value, true); } }
        public int childCount { get { return _Children.Count; } }
        public Transform root { get { var t = this; while (t._Parent != null) t = t._Parent; return t; } }
        public bool hasChanged { get; set; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _Parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            Runtime.Reparent(this, p);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = _Parent == null ? Vector3.one : _Parent.lossyScale;
                _LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Transform GetChild(int index) { return _Children[index]; }
        public int GetSiblingIndex() { return _Parent == null ? (gameObject._Scene == null ? 0 : gameObject._Scene.Roots.IndexOf(gameObject)) : _Parent._Children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // A root object is left in place here, while Unity reorders root objects among their
            // scene's roots; GetSiblingIndex still reads that scene order.
            if (_Parent == null) return;
            _Parent._Children.Remove(this);
            _Parent._Children.Insert(Math.Max(0, Math.Min(index, _Parent._Children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._Parent) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (var c in _Children.ToArray()) c.SetParent(null); }

        /// <summary>
        /// Finds a child by name or by a slash-separated path. On a placeholder object (content that
        /// is not written) a missing child is made, as a placeholder too.
        /// </summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t._Children.FirstOrDefault(c => !c._Destroyed && c.gameObject.name == part);
                if (next == null)
                {
                    if (!t.gameObject._Placeholder) return null;
                    next = Runtime.GrowChild(t.gameObject, part)._Transform;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public IEnumerator GetEnumerator() { return _Children.ToList().GetEnumerator(); }

        public Vector3 localPosition { get { return _LocalPosition; } set { _LocalPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = value; hasChanged = true; } }
        public Vector3 localScale { get { return _LocalScale; } set { _LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get { return _LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _Parent == null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition); }
            set { localPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
            set { localRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            // Scales are multiplied axis by axis and rotation is ignored, while Unity's lossyScale
            // folds in the parents' rotations.
            get { return _Parent == null ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = _LocalRotation * Vector3.Scale(_LocalScale, p) + _LocalPosition;
            return _Parent == null ? v : _Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = _Parent == null ? p : _Parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(_LocalRotation) * (v - _LocalPosition);
            return new Vector3(Div(v.x, _LocalScale.x), Div(v.y, _LocalScale.y), Div(v.z, _LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Translate(Vector3 v) { Translate(v, Space.Self); }
        public void Translate(Vector3 v, Space space) { position += space == Space.Self ? TransformDirection(v) : v; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space space)
        {
            var q = Quaternion.Euler(eulers);
            if (space == Space.Self) localRotation = _LocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space space)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (space == Space.Self) localRotation = _LocalRotation * q;
            else rotation = q * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
        }

        /// <summary>Copies the local state (used when a Transform becomes a RectTransform).</summary>
        internal void CopyLocal(Transform from)
        {
            _LocalPosition = from._LocalPosition; _LocalRotation = from._LocalRotation; _LocalScale = from._LocalScale;
        }
    }

    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            // This is taken straight from localPosition, so anchors and pivot play no part, while
            // in Unity anchoredPosition is measured from the anchors' reference point and differs
            // from localPosition once that point is not the parent's pivot.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

        Vector2 ParentSize { get { var p = _Parent as RectTransform; return p == null ? new Vector2(Screen.width, Screen.height) : p.rect.size; } }

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                var size = new Vector2(sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y));
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - ps.y * (anchorMax.y - anchorMin.y));
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
