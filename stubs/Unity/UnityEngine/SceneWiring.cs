// Stand-in for what a Unity scene file holds (the engine can't be had here): once a scene builder has run,
// each serialized reference of its scripts that is still null gets a child object named after the field,
// carrying that component, and serialized strings, arrays, lists and events start empty, not null.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneWiring
    {
        /// <summary>
        /// Nesting is cut off at eight levels here, for serializable classes inside one another and
        /// for Wire calls in progress at once, whereas Unity's serializer stops at a depth of ten.
        /// </summary>
        private const int MaxDepth = 8;
        private static int s_Depth;

        internal static void Wire(MonoBehaviour mb)
        {
            if (mb.GetType().Assembly == typeof(Object).Assembly || s_Depth >= MaxDepth)
                return;
            s_Depth++;
            try
            {
                WireFields(mb, mb.transform, 0);
            }
            finally
            {
                s_Depth--;
            }
        }

        private static void WireFields(object target, Transform parent, int depth)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))))
                        continue;
                    object value = f.GetValue(target);
                    object wired = WireValue(f.FieldType, f.Name, value, parent, depth);
                    if (!ReferenceEquals(wired, value))
                        f.SetValue(target, wired);
                }
            }
        }

        private static object WireValue(Type type, string name, object value, Transform parent, int depth)
        {
            if (type == typeof(GameObject))
                return (value as GameObject) == null ? CreateChild(parent, name).gameObject : value;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if ((value as Component) != null || type.IsAbstract)
                    return value;
                Transform child = CreateChild(parent, name);
                return child.gameObject.AddComponent(type);
            }
            if (type == typeof(string))
                return value ?? string.Empty;
            if (value != null && !(type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Events.UnityEventBase).IsAssignableFrom(type)))
                return value;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type) || typeof(Events.UnityEventBase).IsAssignableFrom(type))
                return Activator.CreateInstance(type);
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && depth < MaxDepth)
            {
                object instance = value ?? Activator.CreateInstance(type, true);
                WireFields(instance, parent, depth + 1);
                return instance;
            }
            return value;
        }

        private static Transform CreateChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            if (parent is RectTransform)
                go.ReplaceTransformWithRect();
            go.transform.SetParent(parent, false);
            return go.transform;
        }
    }
}
