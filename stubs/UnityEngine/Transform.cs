// Stand-in for UnityEngine.Transform and RectTransform, translation only (Unity engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // World position is just the sum of the ancestors' local positions; parent rotation
            // and scale are ignored here, unlike Unity.
            get => m_parent == null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent == null ? value : value - m_parent.position;
        }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => new List<Transform>(m_children).GetEnumerator();

        /// <summary>
        /// Holds only a translation here, whereas Unity's matrix also undoes rotation and scale.
        /// </summary>
        public Matrix4x4 worldToLocalMatrix => Matrix4x4.Translate(Vector3.zero - position);

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            Attach(parent);
            if (worldPositionStays) position = world;
            EngineHost.Refresh(m_gameObject);
        }

        internal void Attach(Transform parent)
        {
            Detach();
            m_parent = parent;
            if (parent != null) parent.m_children.Add(this);
            else if (!m_gameObject.m_asset) EngineHost.AddRoot(m_gameObject);
        }

        internal void Detach()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            else EngineHost.Roots.Remove(m_gameObject);
            m_parent = null;
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {

        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Always centred, as for a pivot of 0.5, 0.5, while Unity takes the pivot into account.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = p + new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = p + new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = p + new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = p + new Vector3(r.xMax, r.yMin, 0);
        }
    }
}
