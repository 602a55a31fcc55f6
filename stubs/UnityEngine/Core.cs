// Stand-in for Unity's Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object {
    string m_Name = "";
    internal bool destroyed;

    public string name {
        get => this is Component component ? component.gameObject.m_Name : m_Name;
        set {
            if (this is Component component) component.gameObject.m_Name = value;
            else m_Name = value;
        }
    }

    // Unity's null rule: a destroyed object equals null and is false.
    internal static bool IsNull(Object o) => o is null || o.destroyed;

    public static bool operator ==(Object a, Object b) {
        bool aNull = IsNull(a), bNull = IsNull(b);
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    /// <summary>
    /// Compares references only, so a destroyed object is not Equals(null) here, while Unity's
    /// Equals treats a destroyed object as equal to null, as == does.
    /// </summary>
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, position, rotation, null);

    // At the end of the frame.
    public static void Destroy(Object obj) {
        if (!IsNull(obj) && !EngineStandIn.pendingDestroys.Contains(obj)) EngineStandIn.pendingDestroys.Add(obj);
    }

    public static void DontDestroyOnLoad(Object target) {
        GameObject go = Cloner.GameObjectOf(target);
        // Marks the root of any object's hierarchy, while Unity only warns and does nothing when
        // the object is not a root.
        if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
    }

    public static T[] FindObjectsOfType<T>() where T : Object {
        List<T> found = new();
        foreach (GameObject go in EngineStandIn.LiveObjects(true)) {
            if (go is T asT) found.Add(asT);
            foreach (Component component in go.components) {
                if (component is T t && !component.destroyed) found.Add(t);
            }
        }
        return found.ToArray();
    }
}

public sealed class GameObject : Object {
    internal readonly List<Component> components = new();
    internal bool isAsset;
    internal bool dontDestroyOnLoad;
    bool m_ActiveSelf = true;
    Transform m_Transform;

    public string tag = "Untagged";
    public int layer;

    public GameObject(string name) : this(name, new Type[0]) { }

    // A RectTransform among the types replaces the Transform.
    public GameObject(string name, params Type[] components) {
        this.name = name;
        isAsset = EngineStandIn.assetDepth > 0;
        m_Transform = Array.Exists(components, t => t == typeof(RectTransform)) ? new RectTransform() : new Transform();
        m_Transform.gameObject = this;
        this.components.Add(m_Transform);
        EngineStandIn.Register(this);
        foreach (Type type in components) {
            if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }
    }

    public Transform transform => m_Transform;
    public GameObject gameObject => this;
    public bool activeSelf => m_ActiveSelf;
    public bool activeInHierarchy => !destroyed && m_ActiveSelf && (m_Transform.parent is null || m_Transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
        if (m_ActiveSelf == value) return;
        m_ActiveSelf = value;
        EngineStandIn.RefreshTree(this);
    }

    public static GameObject Find(string name) => EngineStandIn.LiveObjects(true).Find(go => go.name == name);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type) {
        if (type == typeof(RectTransform)) return ReplaceTransformWithRectTransform();
        Component component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        components.Add(component);
        EngineStandIn.Refresh(component);
        return component;
    }

    RectTransform ReplaceTransformWithRectTransform() {
        if (m_Transform is RectTransform existing) return existing;
        Transform old = m_Transform;
        RectTransform rect = new RectTransform { gameObject = this };
        rect.TakeOver(old);
        components[components.IndexOf(old)] = rect;
        old.destroyed = true;
        m_Transform = rect;
        return rect;
    }

    public T GetComponent<T>() {
        foreach (Component component in components) {
            if (component is T t && !component.destroyed) return t;
        }
        return default(T);
    }

    public T[] GetComponents<T>() => components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false) {
        T[] all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default(T);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
        List<T> found = new();
        CollectInChildren(this, includeInactive, found);
        return found.ToArray();
    }

    static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found) {
        if (!includeInactive && !go.activeInHierarchy) return;
        found.AddRange(go.GetComponents<T>());
        foreach (Transform child in go.transform.children) CollectInChildren(child.gameObject, includeInactive, found);
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component {
    bool m_Enabled = true;
    internal bool awoken, started, onEnabled;

    public bool enabled {
        get => m_Enabled;
        set {
            if (m_Enabled == value) return;
            m_Enabled = value;
            EngineStandIn.Refresh(this);
        }
    }

    internal void SetEnabledSilently(bool value) => m_Enabled = value;
}

public class MonoBehaviour : Behaviour {
    /// <summary>
    /// Writes to standard output, where Unity's print goes to the log as Debug.Log does.
    /// </summary>
    public static void print(object message) => Console.Out.WriteLine(message);

    public Coroutine StartCoroutine(IEnumerator routine) {
        Coroutine coroutine = new(this, routine);
        if (!gameObject.activeInHierarchy) {
            Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            // Hands back an already finished coroutine, while Unity logs this error and returns
            // null.
            coroutine.done = true;
            return coroutine;
        }
        EngineStandIn.coroutines.Add(coroutine);
        coroutine.Step();
        return coroutine;
    }

    public void StopAllCoroutines() {
        foreach (Coroutine coroutine in EngineStandIn.coroutines) {
            if (ReferenceEquals(coroutine.owner, this)) coroutine.done = true;
        }
    }
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class AsyncOperation : YieldInstruction {
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
}

// Resumes at most once per frame, when what it yielded is ready.
public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator routine;
    internal bool done;
    object m_Waiting;
    double m_ResumeTime;
    int m_LastFrame;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
        this.owner = owner;
        this.routine = routine;
    }

    internal bool Ready() {
        if (done || m_LastFrame == Time.frameCount) return false;
        if (m_Waiting is WaitForSeconds) return EngineStandIn.time >= m_ResumeTime - 1e-6;
        if (m_Waiting is Coroutine nested) return nested.done;
        return !(m_Waiting is AsyncOperation operation) || operation.isDone;
    }

    internal void Step() {
        m_LastFrame = Time.frameCount;
        try {
            if (!routine.MoveNext()) {
                done = true;
                return;
            }
        } catch (Exception e) {
            done = true;
            EngineStandIn.LogException(e);
            return;
        }
        m_Waiting = routine.Current;
        if (m_Waiting is WaitForSeconds wait) m_ResumeTime = EngineStandIn.time + wait.seconds;
        else if (m_Waiting is IEnumerator nested) m_Waiting = owner.StartCoroutine(nested);
    }
}

// World values go through the parents (no scale).
public class Transform : Component, IEnumerable {
    internal readonly List<Transform> children = new();
    Transform m_Parent;

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent { get => m_Parent; set => SetParent(value, true); }

    public void SetParent(Transform parent) => SetParent(parent, true);

    public void SetParent(Transform parent, bool worldPositionStays) {
        if (ReferenceEquals(parent, m_Parent)) return;
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        m_Parent?.children.Remove(this);
        m_Parent = parent;
        parent?.children.Add(this);
        if (worldPositionStays) {
            position = worldPosition;
            rotation = worldRotation;
        }
        EngineStandIn.RefreshTree(gameObject);
    }

    internal void TakeOver(Transform old) {
        localPosition = old.localPosition;
        localRotation = old.localRotation;
        m_Parent = old.m_Parent;
        if (!(m_Parent is null)) m_Parent.children[m_Parent.children.IndexOf(old)] = this;
        foreach (Transform child in old.children) {
            child.m_Parent = this;
            children.Add(child);
        }
    }

    internal void DetachFromParent() {
        m_Parent?.children.Remove(this);
        m_Parent = null;
    }

    public Transform root => m_Parent is null ? this : m_Parent.root;
    public int childCount => children.Count;

    public Transform GetChild(int index) => index >= 0 && index < children.Count ? children[index] : throw new UnityException("Transform child out of bounds");

    public Transform Find(string name) {
        Transform current = this;
        foreach (string part in name.Split('/')) {
            current = current.children.Find(child => child.name == part);
            if (current is null) return null;
        }
        return current;
    }

    public Transform FindChild(string name) => Find(name);

    public int GetSiblingIndex() => m_Parent is null ? EngineStandIn.Roots().IndexOf(gameObject) : m_Parent.children.IndexOf(this);

    internal bool IsChildOf(Transform parent) {
        for (Transform t = this; !(t is null); t = t.m_Parent) {
            if (ReferenceEquals(t, parent)) return true;
        }
        return false;
    }

    /// <summary>
    /// Walks a copy of the children list, so reparenting inside a foreach doesn't disturb it,
    /// unlike Unity, whose enumerator reads children by index as it goes.
    /// </summary>
    public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

    public Vector3 position {
        get => m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition);
        set => localPosition = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
    }

    public Quaternion rotation {
        get => m_Parent is null ? localRotation : m_Parent.rotation * localRotation;
        set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
}

/// <summary>
/// Has no members of its own here; Unity's RectTransform adds anchors, pivot and size.
/// </summary>
public sealed class RectTransform : Transform { }

public class UnityException : Exception {
    public UnityException(string message) : base(message) { }
}
