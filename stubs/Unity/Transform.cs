// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. Hierarchy, sibling order
// and Find are real; positions are kept simply (world position = parent's position + local position).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == parentTransform) return;
            Vector3 world = position;
            (parentTransform != null ? parentTransform.children : EngineHost.roots).Remove(this);
            parentTransform = newParent;
            (newParent != null ? newParent.children : EngineHost.roots).Add(this);
            if (worldPositionStays) position = world;
            EngineHost.Refresh(gameObject);
        }

        /// <summary>A direct child by name, or a deeper one by an "a/b" path; inactive children included.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        private List<Transform> Siblings => parentTransform != null ? parentTransform.children : EngineHost.roots;


        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }


        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Vector3 position
        {
            // The parent's rotation and scale are ignored, so a child of a rotated or scaled
            // parent sits somewhere other than where Unity would place it.
            get => parentTransform != null ? parentTransform.position + m_LocalPosition : m_LocalPosition;
            set => m_LocalPosition = parentTransform != null ? value - parentTransform.position : value;
        }

        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }

        public Quaternion rotation
        {
            get => parentTransform != null ? parentTransform.rotation * m_LocalRotation : m_LocalRotation;
            set => m_LocalRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
    }

    /// <summary>Every GameObject here gets a RectTransform, so UI code finds one on any object.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// The rect always starts at 0,0 and takes its size from sizeDelta. In Unity the corner
        /// follows the pivot, giving -50,-50 for the default 100 by 100 rect with a centre pivot,
        /// and the size also depends on the anchors.
        /// </summary>
        public Rect rect => new Rect(0f, 0f, m_SizeDelta.x, m_SizeDelta.y);
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
