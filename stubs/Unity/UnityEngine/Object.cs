// Stand-in for Unity's UnityEngine.Object (the engine can't be had here): destroyed objects compare equal
// to null, Destroy is deferred to the end of the frame, Instantiate clones hierarchies and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = string.Empty;
        internal bool m_Destroyed;
        internal bool m_Destroying;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        #region Destroy
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            Transform root = go.transform;
            while (root.parent != null)
                root = root.parent;
            root.gameObject.MoveToScene(SceneManagement.SceneData.DontDestroyOnLoad);
        }

        /// <summary>Called once when the object is destroyed (components run OnDestroy here).</summary>
        internal virtual void OnDestroyInternal()
        {
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsAssignableFrom(typeof(GameObject)))
                    found.Add(go);
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
                        found.Add(c);
                }
            }
            return found.ToArray();
        }
        #endregion

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                Object copy = original.CloneObject();
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component source && !(source is Transform))
                    CopySerializedFields(source, (Component)pair.Value, map);
            }
            if (parent != null)
                clone.transform.SetParent(parent, false);
            Engine.ActivateNewHierarchy(clone);
            return original is GameObject ? clone : map[original];
        }

        /// <summary>Copy of a non-GameObject asset (materials, meshes, textures).</summary>
        internal virtual Object CloneObject()
        {
            // MemberwiseClone is shallow, so arrays, lists and other reference-typed fields of the
            // copy stay shared with the original. Unity's Instantiate instead gives the copy its
            // own serialized data.
            return (Object)MemberwiseClone();
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            map[source] = go;
            if (source.transform is RectTransform srcRect)
            {
                var rect = go.ReplaceTransformWithRect();
                rect.sizeDelta = srcRect.sizeDelta;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source.transform] = go.transform;
            go.layer = source.layer;
            go.tag = source.tag;
            go.m_ActiveSelf = source.m_ActiveSelf;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                    continue;
                Component copy = go.CreateComponent(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children.ToList())
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopySerializedFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour sb)
                ((Behaviour)target).m_Enabled = sb.m_Enabled;
            bool engineType = source.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
                        continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    f.SetValue(target, CloneValue(f.GetValue(source), map));
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Events.UnityEventBase e:
                    // A UnityEvent field gets a fresh, empty instance of its type here. Unity
                    // copies the event's persistent listeners into the clone.
                    return Activator.CreateInstance(e.GetType());
                case Array a:
                    {
                        Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++)
                            copy.SetValue(CloneValue(a.GetValue(i), map), i);
                        return copy;
                    }
                case IList list when value.GetType().IsGenericType:
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list)
                            copy.Add(CloneValue(item, map));
                        return copy;
                    }
            }
            Type type = value.GetType();
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = Activator.CreateInstance(type, true);
                // Every instance field that GetFields returns is copied here, private and
                // [NonSerialized] ones included. Unity copies only the public or [SerializeField]
                // fields of a [Serializable] class, and leaves out [NonSerialized] ones.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CloneValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
        #endregion
    }
}
