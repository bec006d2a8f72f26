// Stand-in for UnityEngine.Component, Behaviour, Transform and RectTransform: components live on
// a GameObject; transforms make the hierarchy and do the position, rotation and scale math.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Whose axes a rotation is about: the world's or the object's own.</summary>
    public enum Space
    {
        World,
        Self
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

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

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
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

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>The object's y axis in the world.</summary>
        public Vector3 up
        {
            get { return worldRotation * Vector3.up; }
        }

        /// <summary>The object's z axis in the world.</summary>
        public Vector3 forward
        {
            get { return worldRotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value, Vector3.up); }
        }

        public Quaternion rotation
        {
            get { return worldRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.worldRotation) * value; }
        }

        internal Quaternion worldRotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.worldRotation * localRotation; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        /// <summary>A point in this object's space (scaled, rotated, moved up the hierarchy) in the world.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return m_Parent == null ? inParent : m_Parent.TransformPoint(inParent);
        }

        /// <summary>A world point in this object's space; an axis scaled to 0 gives 0.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
        }

        /// <summary>The matrix that takes world points (w 1) and directions (w 0) into this object's space.</summary>
        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 origin = InverseTransformPoint(Vector3.zero);
                Vector3 x = InverseTransformPoint(new Vector3(1, 0, 0)) - origin;
                Vector3 y = InverseTransformPoint(new Vector3(0, 1, 0)) - origin;
                Vector3 z = InverseTransformPoint(new Vector3(0, 0, 1)) - origin;
                return new Matrix4x4(x, y, z, new Vector4(origin.x, origin.y, origin.z, 1f));
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        /// <summary>Setting it keeps the world position and rotation, as SetParent(parent) does.</summary>
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            // A root always reports 0 here, whereas Unity gives a root object its index among the
            // scene's root objects.
            return m_Parent == null ? 0 : m_Parent.children.IndexOf(this);
        }

        public void SetAsFirstSibling()
        {
            // For a root object nothing moves in this stub, while Unity moves a root to the front
            // of the scene's root objects.
            m_Parent?.children.Remove(this);
            m_Parent?.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            // For a root object nothing moves in this stub, while Unity moves a root to the end of
            // the scene's root objects.
            m_Parent?.children.Remove(this);
            m_Parent?.children.Add(this);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Quaternion worldTurn = worldRotation;
            m_Parent?.children.Remove(this);
            m_Parent = newParent;
            m_Parent?.children.Add(this);
            // Only the world position and rotation are kept: localScale is left as it was. Unity
            // also adjusts localScale so the object keeps its world scale under the new parent.
            if (worldPositionStays)
            {
                position = world;
                rotation = worldTurn;
            }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        /// <summary>Turns the object by Euler angles about its own axes or the world's.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
                localRotation = localRotation * turn;
            else
                rotation = turn * worldRotation;
        }

        /// <summary>Turns the object about its own axis by angle degrees.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>Turns the object about the world axis through point, by angle degrees.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * worldRotation;
        }

        /// <summary>Turns the object's z axis toward the point, its y axis as near worldUp as it goes.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
                rotation = Quaternion.LookRotation(direction, worldUp);
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            LookAt(target.position, worldUp);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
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
        /// <summary>
        /// These three are independent stored values in this stub. In Unity they are linked through
        /// the anchors, so setting offsetMin or offsetMax also changes sizeDelta.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }
}
