// Stand-in for the UnityEngine engine API (host not rebuilt): Transform and RectTransform — the object
// hierarchy (parent, children, sibling order, Find by name or "a/b" path) and stored position values.
// On a placeholder object a missing child asked for by name or index is created blank.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        /// <summary>
        /// Read-only here, unlike Unity, where parent can also be assigned.
        /// </summary>
        public Transform parent { get { return _parent; } }
        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index)
        {
            while (_go._placeholder && index >= _children.Count && index >= 0)
                Engine.BlankChild(_go, "Child" + _children.Count);
            // An out-of-range index throws ArgumentOutOfRangeException here, while Unity throws a
            // UnityException with this message.
            if (index < 0 || index >= _children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return _children[index];
        }

        public Transform Find(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            var t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t._children) if (c._go.name == part) { next = c; break; }
                if (next == null)
                {
                    if (!t._go._placeholder) return null;
                    next = Engine.BlankChild(t._go, part).transform;
                }
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (var p = parent; p != null; p = p._parent)
                if (p == this) { Debug.LogError("SetParent: a transform cannot become its own descendant"); return; }
            Vector3 pos = position; Quaternion rot = rotation;
            var oldScene = _go.Root._scene;
            AttachRaw(parent);
            if (parent == null) _go._scene = oldScene;
            // Only the world position and rotation are kept here; localScale stays as it was,
            // unlike Unity, which also adjusts it to keep the world scale.
            if (worldPositionStays) { position = pos; rotation = rot; }
            Engine.SetAssetTree(_go, parent != null ? parent._go._asset : _go._asset);
            Engine.RefreshTree(_go);
        }
        internal void AttachRaw(Transform parent)
        {
            if (_parent != null) _parent._children.Remove(this);
            _parent = parent;
            if (parent != null) parent._children.Add(this);
        }

        public void DetachChildren()
        {
            foreach (var c in _children.ToArray()) c.SetParent(null, true);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            var list = _parent._children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        /// <summary>
        /// Internal here, while Unity exposes GetSiblingIndex publicly.
        /// </summary>
        internal int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        internal Vector3 lossyScale
        {
            get { var s = _parent == null ? Vector3.one : _parent.lossyScale; return new Vector3(s.x * m_LocalScale.x, s.y * m_LocalScale.y, s.z * m_LocalScale.z); }
        }
        public Vector3 position
        {
            get
            {
                if (_parent == null) return m_LocalPosition;
                var s = _parent.lossyScale;
                return _parent.position + _parent.rotation * new Vector3(m_LocalPosition.x * s.x, m_LocalPosition.y * s.y, m_LocalPosition.z * s.z);
            }
            set
            {
                if (_parent == null) { m_LocalPosition = value; return; }
                var v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                var s = _parent.lossyScale;
                m_LocalPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Quaternion rotation
        {
            get { return _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public void Rotate(Vector3 eulerAngles) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
        public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }
    }

    /// <summary>UI transform: anchors, pivot, size; rect is sizeDelta plus the anchors' share of the parent.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - new Vector2(m_SizeDelta.x * m_Pivot.x, m_SizeDelta.y * m_Pivot.y); }
            set
            {
                var d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += new Vector2(d.x * (1 - m_Pivot.x), d.y * (1 - m_Pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + new Vector2(m_SizeDelta.x * (1 - m_Pivot.x), m_SizeDelta.y * (1 - m_Pivot.y)); }
            set
            {
                var d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += new Vector2(d.x * m_Pivot.x, d.y * m_Pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = _parent is RectTransform p ? p.rect : new Rect(0, 0, Screen.width, Screen.height);
                Vector2 parentSize = new Vector2(pr.width, pr.height);
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parentSize.x;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parentSize.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
    }
}
