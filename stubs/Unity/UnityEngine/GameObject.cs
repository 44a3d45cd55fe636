// Stand-in for Unity's UnityEngine.GameObject (the engine can't be had here): components, activation
// with Awake/OnEnable/OnDisable, tags, layers and scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        private Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_Scene = Engine.SceneForNewObjects;
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any number is kept, while Unity allows only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted, while Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Scene scene
        {
            get { return new Scene(m_Scene); }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.OnActiveChanged(this, was);
        }

        #region Components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
                return ReplaceTransformWithRect();
            if (componentType == typeof(Transform))
                return transform;
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type) == null)
                    AddComponent(require.m_Type);
            }
            Component c = CreateComponent(componentType);
            Engine.OnComponentAdded(c);
            return c;
        }

        internal Component CreateComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        internal RectTransform ReplaceTransformWithRect()
        {
            if (m_Transform is RectTransform existing)
                return existing;
            var rect = new RectTransform();
            rect.m_GameObject = this;
            rect.TakeOver(m_Transform);
            m_Components[m_Components.IndexOf(m_Transform)] = rect;
            m_Transform = rect;
            return rect;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.Children)
                CollectInChildren(child.gameObject, includeInactive, found);
        }
        #endregion

        #region Find
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1])
                    continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null))
                    return go;
            }
            return null;
        }
        #endregion

        internal void MoveToScene(SceneData scene)
        {
            m_Scene = scene;
            foreach (Transform child in transform.Children)
                child.gameObject.MoveToScene(scene);
        }

        internal override void OnDestroyInternal()
        {
            foreach (Transform child in transform.Children.ToList())
                Engine.DestroyNow(child.gameObject);
            foreach (Component c in m_Components.ToList())
                Engine.DestroyNow(c);
            if (transform.parent != null)
                transform.parent.RemoveChild(transform);
            Engine.Unregister(this);
        }
    }
}
