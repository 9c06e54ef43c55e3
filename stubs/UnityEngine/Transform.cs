// Stand-in for the Unity engine's Transform/RectTransform: hierarchy, local/world space, UI rectangle layout.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value.normalized; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = (m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value).normalized; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This multiplies local scales component by component and ignores rotation, unlike Unity,
        /// which derives lossyScale from the world matrix, so rotated parents with non-uniform
        /// scale give different values.
        /// </summary>
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        internal void SetWorldScale(Vector3 s)
        {
            Vector3 p = m_Parent is null ? Vector3.one : m_Parent.lossyScale;
            m_LocalScale = new Vector3(Div(s.x, p.x), Div(s.y, p.y), Div(s.z, p.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent is null ? m : m_Parent.localToWorldMatrix * m;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent is null ? r : m_Parent.TransformPoint(r);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!(m_Parent is null)) p = m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Transform target) { if (!IsNull(target)) LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (!(t.m_Parent is null)) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException here, unlike Unity, which
            // throws UnityException with this same message.
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return m_Children[index];
        }
        internal bool IsChildOf(Transform p)
        {
            for (Transform t = this; !(t is null); t = t.m_Parent) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            if (!(p is null) && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform to its own child."); return; }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            Transform old = m_Parent;
            SetParentRaw(p);
            if (worldPositionStays) { position = wp; rotation = wr; SetWorldScale(ws); }
            if (!(old is null)) EngineLoop.ChildrenChanged(old);
            if (!(p is null)) EngineLoop.ChildrenChanged(p);
            bool nowActive = m_GameObject.activeInHierarchy;
            if (wasActive && !nowActive) EngineLoop.Deactivate(m_GameObject);
            else if (!wasActive && nowActive) EngineLoop.Activate(m_GameObject);
        }
        internal void SetParentRaw(Transform p)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_Children) if (!c.m_Destroyed && c.m_GameObject.m_Name == part) { found = c; break; }
                if (found is null) return null;
                t = found;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent is null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            EngineLoop.ChildrenChanged(m_Parent);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        internal void CopyLocal(Transform s)
        {
            m_LocalPosition = s.m_LocalPosition; m_LocalRotation = s.m_LocalRotation; m_LocalScale = s.m_LocalScale;
        }

        internal void ReplaceWith(Transform t)
        {
            t.CopyLocal(this);
            t.m_Parent = m_Parent;
            if (!(m_Parent is null)) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            foreach (Transform c in m_Children) { c.m_Parent = t; t.m_Children.Add(c); }
            m_Children.Clear();
            m_Parent = null;
            m_Destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        Rect ParentRect => m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.LerpUnclamped(anchorMin.x, anchorMax.x, pivot.x),
                                   pr.y + pr.height * Mathf.LerpUnclamped(anchorMin.y, anchorMax.y, pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference; }
            set { Vector2 a = AnchorReference + value; localPosition = new Vector3(a.x, a.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * pr.width;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * pr.height;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 off = value - offsetMin;
                sizeDelta -= off;
                anchoredPosition += Vector2.Scale(off, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 off = value - offsetMax;
                sizeDelta += off;
                anchoredPosition += Vector2.Scale(off, pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            int i = (int)axis;
            Vector2 sd = sizeDelta;
            sd[i] = size - (anchorMax[i] - anchorMin[i]) * (i == 0 ? pr.width : pr.height);
            sizeDelta = sd;
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            if (corners == null || corners.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (IsNull(cam)) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform[] rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            var corners = new Vector3[4];
            foreach (RectTransform rt in rects)
            {
                rt.GetWorldCorners(corners);
                foreach (Vector3 c in corners)
                {
                    Vector3 p = root.InverseTransformPoint(c);
                    min = Vector3.Min(min, p); max = Vector3.Max(max, p);
                }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        static bool IsNull(Object o) => o == null;
    }
}
