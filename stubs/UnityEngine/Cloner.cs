// Stand-in for the Unity engine: Object.Instantiate, cloning a hierarchy the way Unity copies serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate first rebuilds the source's GameObject tree with new, unfilled components and
    /// maps each original object to its copy. It then copies every component's serialized fields
    /// through that map, and finally places the root, sets its active flags and wakes it.
    /// </summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Clones the object's whole hierarchy into the scene; an active clone is awake (and enabled) on return.</summary>
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            // Only a live GameObject or component can be cloned here, while Unity's Instantiate
            // also clones other objects such as ScriptableObjects and materials.
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (Object.IsNull(source))
            {
                throw new ArgumentException("Instantiate needs a live GameObject or component");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            Func<object, object> remap = o => o is Object u && map.TryGetValue(u, out Object m) ? m : o;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, remap);
                }
            }
            // The clone is a root: it starts where the original is in the world unless told otherwise.
            root.transform.position = position ?? source.transform.position;
            root.transform.rotation = rotation ?? source.transform.rotation;
            EngineHost.SetActiveFlags(root);
            EngineHost.WakeTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, activeSelfFlag = source.activeSelfFlag };
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    map[c] = go.transform;
                }
                else if (!c.destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            go.transform.Link(parent);
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        /// <summary>Public and [SerializeField] fields of the types Unity serializes: objects of the hierarchy
        /// become their clones, arrays and lists are copied, events are rebound, other values are shared.</summary>
        static void CopyFields(Component from, Component to, Func<object, object> remap)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), remap));
            }
        }

        static object Copy(object value, Func<object, object> remap)
        {
            switch (value)
            {
                case UnityEventBase e:
                    return e.Remapped(remap);
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < newArray.Length; i++)
                    {
                        newArray.SetValue(remap(newArray.GetValue(i)), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(remap(item));
                    }
                    return newList;
                default:
                    // An instance of a [Serializable] class, including one held in an array or
                    // list, is shared with the original here, whereas Unity serializes such
                    // instances by value so the clone gets its own copies.
                    return remap(value);
            }
        }

        /// <summary>A lambda's closure copied with its captured objects remapped (the same closure if none change).</summary>
        internal static object RemapClosure(object closure, Func<object, object> remap)
        {
            object copy = null;
            foreach (FieldInfo f in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = f.GetValue(closure), mapped = remap(value);
                if (mapped != value)
                {
                    copy ??= memberwiseClone.Invoke(closure, null);
                    f.SetValue(copy, mapped);
                }
            }
            return copy ?? closure;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            var found = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && Serializable(f.FieldType, true))
                    {
                        found.Add(f);
                    }
                }
            }
            fields = found.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        /// <summary>What Unity serializes: values, strings, engine objects, events, [Serializable] classes, and
        /// one level of arrays and List&lt;T&gt; of those (not dictionaries, multi-dimensional arrays, delegates).</summary>
        static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && Serializable(t.GetGenericArguments()[0], false);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t);
        }
    }
}
