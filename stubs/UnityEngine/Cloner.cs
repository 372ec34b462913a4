// Stand-in for the engine's Object.Instantiate: clones a game object hierarchy, copies each
// component's serialized fields (deep for arrays, lists and serializable classes) and remaps
// references that point inside the cloned hierarchy to their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) { CopyFields(from, pair.Value, map); }
                if (pair.Key is Behaviour b) { ((Behaviour)pair.Value).m_enabled = b.m_enabled; }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.SetParentInternal(parent);
            if (parent == null) { clone.SetScene(SceneManagement.SceneManager.BuildingScene ?? SceneManagement.SceneManager.GetActiveScene()); }
            Lifecycle.Activated(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name);
            clone.SetScene(null);
            if (source.transform is RectTransform) { clone.ReplaceTransform(new RectTransform()); }
            clone.m_activeSelf = source.m_activeSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            CopyTransform(source.transform, clone.transform);
            map[source.transform] = clone.transform;
            foreach (Component c in source.m_components.Skip(1))
            {
                if (c.m_destroyed) { continue; }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = clone;
                clone.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParentInternal(clone.transform);
            }
            return clone;
        }

        private static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.sizeDelta = rf.sizeDelta;
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
                rt.pivot = rf.pivot;
                rt.offsetMin = rf.offsetMin;
                rt.offsetMax = rf.offsetMax;
            }
        }

        /// <summary>
        /// As the engine's serializer does for a script, gives each serialized field that is empty
        /// a value: an empty array, list or string, or a new serializable object (events included).
        /// </summary>
        internal static void FillSerializedDefaults(Component component)
        {
            if (IsEngineType(component.GetType()))
            {
                return;
            }
            foreach (FieldInfo f in Fields(component.GetType()))
            {
                if (f.GetValue(component) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    f.SetValue(component, string.Empty);
                }
                else if (t.IsArray)
                {
                    f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (!typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
                    && (t.IsDefined(typeof(SerializableAttribute), false) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    f.SetValue(component, Activator.CreateInstance(t, true));
                }
            }
        }

        private static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) { continue; }
                    // The engine's own components keep all their state; scripts copy what the engine serializes.
                    if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) { return value; }
            if (map.TryGetValue(value, out object mapped)) { return mapped; }
            Type type = value.GetType();
            if (value is Object) { return value; }
            // Delegates are copied here with their targets remapped, unlike the engine, which does
            // not serialize delegate fields and leaves the clone's own initial value.
            if (value is Delegate d) { return CopyDelegate(d, map); }
            if (type.IsValueType) { return value; }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { copy.SetValue(Copy(array.GetValue(i), map), i); }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) { copy.Add(Copy(item, map)); }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                // Recording the copy keeps shared references shared in the clone, unlike the
                // engine's serializer, which copies such objects by value into each field.
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, Copy(f.GetValue(value), map));
                    }
                }
                return copy;
            }
            // Any other object is shared with the clone here, unlike the engine, which does not
            // copy such a field and leaves the clone's own initial value.
            return value;
        }

        private static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate part = single;
                object target = single.Target;
                if (target != null && !map.TryGetValue(target, out target))
                {
                    // A serializable holder of a call (an adapter) is copied with its own references remapped.
                    target = !(single.Target is Object) && single.Target.GetType().IsDefined(typeof(SerializableAttribute), false) ? Copy(single.Target, map) : single.Target;
                }
                if (target != null && !ReferenceEquals(target, single.Target))
                {
                    part = Delegate.CreateDelegate(single.GetType(), target, single.Method);
                }
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }
}
