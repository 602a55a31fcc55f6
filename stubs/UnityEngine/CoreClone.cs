// Stand-in for Unity's Instantiate cloning: copies a hierarchy with its components and serialized values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // [Serializable] / [NonSerialized] flags, as Unity's serializer reads them

namespace UnityEngine;

internal static class Cloner {
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static GameObject GameObjectOf(Object o) => o is GameObject go ? go : o is Component c ? c.gameObject : null;

    // Awake/OnEnable of the clone run after beforeAwake (or after the scene build).
    internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake) {
        if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject source = GameObjectOf(original);
        if (source is null) {
            Object copy = (Object)CloneMembers(original);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        Dictionary<object, object> map = new(ReferenceEqualityComparer.Instance);
        EngineStandIn.deferDepth++;
        try {
            GameObject clone = CreateTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map)) {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
            }
            clone.transform.position = position ?? source.transform.position;
            clone.transform.rotation = rotation ?? source.transform.rotation;
            beforeAwake?.Invoke(clone);
            return (Object)map[original];
        } finally {
            EngineStandIn.EndDefer();
        }
    }

    static GameObject CreateTree(GameObject source, Transform parent, Dictionary<object, object> map) {
        GameObject clone = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
        map[source] = clone;
        clone.tag = source.tag;
        clone.layer = source.layer;
        if (!source.activeSelf) clone.SetActive(false);
        Transform from = source.transform, to = clone.transform;
        map[from] = to;
        to.localPosition = from.localPosition;
        to.localRotation = from.localRotation;
        if (!(parent is null)) to.SetParent(parent, false);
        foreach (Component component in source.components) {
            if (component is Transform || component.destroyed) continue;
            Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
            copy.gameObject = clone;
            clone.components.Add(copy);
            map[component] = copy;
            if (component is Behaviour behaviour) ((Behaviour)copy).SetEnabledSilently(behaviour.enabled);
        }
        foreach (Transform child in from.children) CreateTree(child.gameObject, to, map);
        return clone;
    }

    // Only the fields of the script's own classes, not the engine's.
    static void CopyFields(object from, object to, Type type, Dictionary<object, object> map) {
        for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
            && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType) {
            foreach (FieldInfo field in t.GetFields(Fields)) {
                object fresh = field.GetValue(to);
                // Every field not marked [NonSerialized] is copied, private ones included, while
                // Unity's Instantiate copies only public or [SerializeField] fields of types it
                // serializes.
                field.SetValue(to, field.IsNotSerialized ? fresh : CopyValue(field.GetValue(from), fresh, map));
            }
        }
    }

    // Clone remapping: Objects inside the clone are remapped, others kept; [Serializable] classes, arrays, Lists copied;
    // other classes keep what the new instance's constructor gave them.
    static object CopyValue(object value, object fresh, Dictionary<object, object> map) {
        if (value is null) return null;
        if (value is Object unityObject) return map.TryGetValue(unityObject, out object mapped) ? mapped : unityObject;
        Type type = value.GetType();
        if (type.IsValueType || value is string) return value;
        if (value is Delegate call) return Rebind(call, map);
        // Reuses the copy made earlier in this clone, so shared references stay shared, while
        // Unity's serializer duplicates a plain serializable object at each field that holds it.
        if (map.TryGetValue(value, out object done)) return done;
        if (value is Array array) {
            Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
            map[value] = copy;
            for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), null, map), i);
            return copy;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
            IList copy = (IList)Activator.CreateInstance(type);
            map[value] = copy;
            foreach (object item in (IList)value) {
                object itemCopy = CopyValue(item, null, map);
                if (itemCopy != null || item == null) copy.Add(itemCopy);
            }
            return copy;
        }
        if ((type.Attributes & TypeAttributes.Serializable) != 0 && !type.FullName.StartsWith("System.")) {
            object copy = NewInstance(type);
            map[value] = copy;
            CopyFields(value, copy, type, map);
            return copy;
        }
        return fresh ?? value;
    }

    // A call on an Object is a persistent (inspector) listener: it is kept, pointing at the clone's copy of its target.
    // Other delegates (lambdas) are runtime listeners and are not copied.
    static Delegate Rebind(Delegate call, Dictionary<object, object> map) {
        if (!(call.Target is Object target) || call.GetInvocationList().Length != 1) return null;
        return map.TryGetValue(target, out object mapped) ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method) : call;
    }

    static object NewInstance(Type type) =>
        type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);

    /// <summary>
    /// Copies every field as is, so arrays, lists and other objects are shared with the original,
    /// while Unity copies only serialized fields, by value.
    /// </summary>
    static object CloneMembers(Object original) {
        Object copy = (Object)NewInstance(original.GetType());
        for (Type t = original.GetType(); t != typeof(Object); t = t.BaseType) {
            foreach (FieldInfo field in t.GetFields(Fields)) field.SetValue(copy, field.GetValue(original));
        }
        return copy;
    }
}
