// Stand-in for Unity's plain physics: axis-aligned box colliders, raycasts, layers, and rigidbodies that fall and rest on boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public struct LayerMask {
    static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };

    /// <summary>
    /// Only the built-in names in this table resolve, so a layer named in the project's layer
    /// settings gives -1 here, while Unity returns its index.
    /// </summary>
    public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
}

public class Collider : Component {
    public bool enabled = true;

    public virtual Bounds bounds => new(transform.position, Vector3.zero);
}

// Axis-aligned (rotation ignored).
public class BoxCollider : Collider {
    public Vector3 center;
    public Vector3 size = new(1f, 1f, 1f);

    /// <summary>
    /// Transform scale is not applied to size either, unlike Unity, whose collider bounds grow with
    /// the object's scale.
    /// </summary>
    public override Bounds bounds => new(transform.position + center, size);
}

public struct RaycastHit {
    public Vector3 point, normal;
    public float distance;
    public Collider collider;

    public Transform transform => collider != null ? collider.transform : null;
}

public struct ContactPoint {
    public Vector3 normal;
}

public class Collision {
    public Collider collider;
    public ContactPoint[] contacts;

    public Transform transform => collider.transform;
    public GameObject gameObject => collider.gameObject;
}

public class Rigidbody : Component {
    public Vector3 velocity;
    public bool isKinematic;
    public bool useGravity = true;
    Vector3? m_MovePosition;
    Quaternion? m_MoveRotation;
    Collider m_RestingOn;

    public void MovePosition(Vector3 position) => m_MovePosition = position;
    public void MoveRotation(Quaternion rotation) => m_MoveRotation = rotation;

    internal void Step(float dt) {
        Transform t = transform;
        if (m_MovePosition.HasValue) t.position = m_MovePosition.Value;
        if (m_MoveRotation.HasValue) t.rotation = m_MoveRotation.Value;
        m_MovePosition = null;
        m_MoveRotation = null;
        Collider support = isKinematic ? null : Fall(t, dt);
        if (!ReferenceEquals(support, m_RestingOn)) {
            if (!(m_RestingOn is null)) EngineStandIn.SendToObject(gameObject, "OnCollisionExit", MakeCollision(m_RestingOn));
            m_RestingOn = support;
            if (!(support is null)) EngineStandIn.SendToObject(gameObject, "OnCollisionEnter", MakeCollision(support));
        } else if (!(support is null)) {
            EngineStandIn.SendToObject(gameObject, "OnCollisionStay", MakeCollision(support));
        }
    }

    /// <summary>
    /// Only landing on box tops is simulated: a body stops on a collider whose top it crossed from
    /// at most StepHeight below, and it moves sideways through colliders, unlike Unity, which
    /// resolves contact on every side.
    /// </summary>
    Collider Fall(Transform t, float dt) {
        const float Epsilon = 0.001f, StepHeight = 0.5f;
        if (useGravity) velocity += Physics.gravity * dt;
        BoxCollider own = GetComponent<BoxCollider>();
        Vector3 offset = own != null ? own.center - new Vector3(0f, own.size.y * 0.5f, 0f) : Vector3.zero;
        float oldBottom = t.position.y + offset.y;
        Vector3 newPosition = t.position + velocity * dt;
        Vector3 bottom = newPosition + offset;
        Collider support = null;
        float top = float.NegativeInfinity;
        foreach (Collider other in Physics.LiveColliders()) {
            Bounds box = other.bounds;
            if (other.transform.IsChildOf(t) || bottom.x < box.min.x || bottom.x > box.max.x || bottom.z < box.min.z || bottom.z > box.max.z) continue;
            if (oldBottom >= box.max.y - StepHeight && oldBottom >= box.min.y - Epsilon && bottom.y <= box.max.y + Epsilon && box.max.y > top) {
                support = other;
                top = box.max.y;
            }
        }
        if (!(support is null)) {
            newPosition.y = Math.Max(newPosition.y, top - offset.y);
            if (velocity.y < 0f) velocity.y = 0f;
        }
        t.position = newPosition;
        return support;
    }

    /// <summary>
    /// Every collision reports one contact with an upward normal, unlike Unity, which reports the
    /// real contact points and normals.
    /// </summary>
    static Collision MakeCollision(Collider other) => new Collision { collider = other, contacts = new[] { new ContactPoint { normal = Vector3.up } } };
}

public static class Physics {
    // The default mask leaves out layer 2 ("Ignore Raycast").
    const int DefaultRaycastLayers = ~(1 << 2);

    public static Vector3 gravity = new(0f, -9.81f, 0f);

    internal static List<Collider> LiveColliders() {
        List<Collider> colliders = new();
        foreach (GameObject go in EngineStandIn.LiveObjects(true)) {
            foreach (Component component in go.components) {
                if (component is Collider collider && collider.enabled && !collider.destroyed) colliders.Add(collider);
            }
        }
        return colliders;
    }

    internal static void Step(float dt) {
        foreach (GameObject go in EngineStandIn.LiveObjects(true)) {
            foreach (Component component in go.components.ToArray()) {
                if (component is Rigidbody body && !body.destroyed && go.activeInHierarchy) body.Step(dt);
            }
        }
    }

    // A box holding the origin is not hit.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
        hitInfo = new RaycastHit();
        Vector3 dir = direction.normalized;
        if (dir == Vector3.zero) return false;
        bool found = false;
        foreach (Collider collider in LiveColliders()) {
            Bounds box = collider.bounds;
            if ((layerMask & (1 << collider.gameObject.layer)) == 0 || box.Contains(origin)) continue;
            if (IntersectBox(origin, dir, box, out float distance, out Vector3 normal) && distance <= maxDistance && (!found || distance < hitInfo.distance)) {
                found = true;
                hitInfo = new RaycastHit { collider = collider, distance = distance, normal = normal, point = origin + dir * distance };
            }
        }
        return found;
    }

    static bool IntersectBox(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal) {
        float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
        float[] lo = { box.min.x, box.min.y, box.min.z }, hi = { box.max.x, box.max.y, box.max.z };
        Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
        float near = float.NegativeInfinity, far = float.PositiveInfinity;
        distance = 0f;
        normal = Vector3.zero;
        for (int i = 0; i < 3; i++) {
            if (Math.Abs(d[i]) < 1e-9f) {
                if (o[i] < lo[i] || o[i] > hi[i]) return false;
                continue;
            }
            float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > near) {
                near = t1;
                normal = d[i] > 0f ? -axes[i] : axes[i];
            }
            far = Math.Min(far, t2);
        }
        distance = near;
        return near <= far && near >= 0f;
    }
}
