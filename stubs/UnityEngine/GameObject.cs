// Stand-in for UnityEngine.GameObject: name, tag, active state, components and the Find
// functions. A placeholder (a blank prefab the host or Resources made) adds a component that is
// asked for and missing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool placeholder;
        internal bool asset;
        internal bool dontDestroyOnLoad;
        internal Scene sceneOf;
        bool m_Active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            sceneOf = Engine.ActiveScene;
            Engine.Register(this);
        }

        /// <summary>A new object with the given components.</summary>
        public GameObject(string name, params System.Type[] components) : this(name)
        {
            foreach (System.Type type in components)
                AddComponent(type);
        }

        public Transform transform { get; internal set; }

        public bool isStatic { get; set; }

        /// <summary>A plain primitive: an object with a mesh renderer (no mesh is drawn here).</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unity's CreatePrimitive also adds a MeshFilter holding the shape's mesh and a
            // collider. This stub adds only a MeshRenderer, so asking a primitive for its collider
            // or mesh filter gives null here.
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshRenderer>();
            return primitive;
        }

        /// <summary>The object itself.</summary>
        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when a tag not defined in the tag
        /// manager is set, and FindGameObjectWithTag throws for one too, where this stub just
        /// returns null.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>The object's layer (0 to 31), which raycasts filter by.</summary>
        public int layer { get; set; }

        /// <summary>How the editor shows and saves the object (kept).</summary>
        public HideFlags hideFlags { get; set; }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        /// <summary>Unity's old name of activeSelf and SetActive.</summary>
        public bool active
        {
            get { return m_Active; }
            set { SetActive(value); }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return m_Active && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            List<GameObject> tree = Engine.Tree(this);
            List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
            m_Active = value;
            for (int i = 0; i < tree.Count; i++)
            {
                if (tree[i].activeInHierarchy != before[i])
                    Engine.ActiveChanged(tree[i], !before[i]);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, false);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
            // On a placeholder, a component type that is asked for and missing is added and
            // returned, as long as it is a concrete component type. Unity returns null for a
            // missing component, so GetComponent on a placeholder never reports such a type as
            // missing.
            if (found == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                found = Engine.AddComponent(this, type, true);
            return found;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponentsInChildren<T>(false).FirstOrDefault();
            if (found == null && placeholder)
                found = GetComponent<T>();
            return found;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Engine.Tree(this)
                .Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components)
                .Where(c => !c.destroyed)
                .OfType<T>()
                .ToArray();
        }

        /// <summary>
        /// An active object by name, or by a path of names from a root ("UIRoot/LoginPage").
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in Engine.Roots().Where(g => g.activeInHierarchy))
            {
                GameObject found = parts.Length > 1 ? FindPath(root, parts) : Engine.Tree(root).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
                if (found != null)
                    return found;
            }
            return null;
        }

        static GameObject FindPath(GameObject root, string[] parts)
        {
            if (root.name != parts[0])
                return null;
            Transform current = root.transform;
            for (int i = 1; i < parts.Length && current != null; i++)
                current = current.children.FirstOrDefault(t => t.gameObject.name == parts[i] && t.gameObject.activeInHierarchy);
            return current == null ? null : current.gameObject;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Roots().SelectMany(Engine.Tree).FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }
    }
}
