// Stand-in for UnityEngine.Component, Behaviour, Transform and RectTransform: components live on
// a GameObject; transforms make the hierarchy and do the position math.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        /// <summary>The component on this object or the nearest parent that has one (active ones only).</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
                if (found != null)
                    return found;
            }
            return default(T);
        }
    }

    /// <summary>No physics runs here: a collider only marks its object.</summary>
    public class Collider : Component
    {
    }

    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnabled;
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (awoken && gameObject.activeInHierarchy && value)
                    Engine.Enable(this);
                else if (!value)
                    Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }
    }

    public class Transform : Component, IEnumerable
    {
        /// <summary>The children, as foreach over a transform gives them.</summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal readonly List<Transform> children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition { get; set; }

        internal Quaternion localRotation = Quaternion.identity;

        internal Quaternion worldRotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.worldRotation * localRotation; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + m_Parent.worldRotation * localPosition; }
            set { localPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.worldRotation) * (value - m_Parent.position); }
        }

        public Transform parent
        {
            get { return m_Parent; }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            m_Parent?.children.Remove(this);
            m_Parent = newParent;
            m_Parent?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            foreach (Transform child in other.children.ToList())
                child.SetParent(this, false);
            if (other.m_Parent != null)
            {
                int index = other.m_Parent.children.IndexOf(other);
                other.m_Parent.children[index] = this;
                m_Parent = other.m_Parent;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
