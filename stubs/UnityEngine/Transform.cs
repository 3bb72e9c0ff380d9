// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for Transform and
// RectTransform, positions in a hierarchy without rotation or scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();

        public Transform parent { get; private set; }

        [field: SerializeField]
        public Vector3 localPosition { get; set; }

        [field: SerializeField]
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>The parent's position plus the local position.</summary>
        public Vector3 position
        {
            // Adds the parent positions only; Unity also applies the parents' rotation and scale,
            // so localScale has no effect here.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index) => m_children[index];

        public void Translate(Vector3 translation)
        {
            localPosition += translation;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.m_children.Remove(this);
            parent = newParent;
            parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            gameObject.UpdateActive();
        }
    }

    public class RectTransform : Transform
    {
        [field: SerializeField]
        public Vector2 anchoredPosition { get; set; }

        [field: SerializeField]
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Unity sets this rect's corner from the pivot, not always at 0,0.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
