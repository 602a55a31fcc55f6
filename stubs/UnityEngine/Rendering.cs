// Stand-in for Unity's plain rendering, sound, animation, logging and attributes (Camera, Renderer, Animator, Debug...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine;

[Flags]
public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

public class Camera : Behaviour {
    public float fieldOfView = 60f;
    public DepthTextureMode depthTextureMode;

    public static Camera main => Array.Find(FindObjectsOfType<Camera>(), camera => camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera");

    // Pinhole camera; screen (0,0) is bottom left.
    public Ray ScreenPointToRay(Vector3 position) {
        float width = Math.Max(1, Screen.width), height = Math.Max(1, Screen.height);
        float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        Vector3 local = new((position.x / width * 2f - 1f) * tanHalf * (width / height), (position.y / height * 2f - 1f) * tanHalf, 1f);
        return new Ray(transform.position, transform.rotation * local);
    }
}

public class Material : Object {
    public Vector2 mainTextureOffset;

    public Material(string name) => this.name = name;

    public Material(Material source) {
        name = source.name;
        mainTextureOffset = source.mainTextureOffset;
    }
}

public class Sprite : Object {
    public Sprite(string name) => this.name = name;
}

// As Unity: reading material first makes the renderer its own copy, "NAME (Instance)".
public class Renderer : Component {
    Material m_Material;
    [NonSerialized] bool m_OwnsMaterial;

    public Material sharedMaterial {
        get => m_Material;
        set {
            m_Material = value;
            m_OwnsMaterial = false;
        }
    }

    public Material material {
        get {
            if (m_Material != null && !m_OwnsMaterial) {
                m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                m_OwnsMaterial = true;
            }
            return m_Material;
        }
        set {
            m_Material = value;
            m_OwnsMaterial = true;
        }
    }
}

public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }
public sealed class CanvasGroup : Behaviour { }

public class AudioClip : Object {
    public AudioClip(string name) => this.name = name;
}

public class AudioSource : Behaviour {
    // Stand-in only.
    [NonSerialized] public AudioClip lastPlayed;

    /// <summary>
    /// No sound plays; the clip is only recorded in lastPlayed, unlike Unity, which plays it
    /// through the source.
    /// </summary>
    public void PlayOneShot(AudioClip clip) {
        if (clip != null) lastPlayed = clip;
    }
}

public class AudioListener : Behaviour { }

public struct AnimatorStateInfo {
    // No state machine runs.
    public bool IsName(string name) => false;
}

// Runtime state: a clone starts with fresh tables, as in Unity.
public class Animator : Behaviour {
    static readonly Dictionary<int, string> s_HashNames = new();

    Dictionary<int, float> m_Floats = new();
    Dictionary<int, bool> m_Bools = new();
    Dictionary<int, int> m_Triggers = new();
    Dictionary<int, float> m_LayerWeights = new();

    // FNV-1a; the name is remembered for HashToName.
    public static int StringToHash(string name) {
        uint hash = 2166136261;
        foreach (char c in name ?? string.Empty) hash = unchecked((hash ^ c) * 16777619);
        int result = unchecked((int)hash);
        lock (s_HashNames) s_HashNames[result] = name;
        return result;
    }

    // Stand-in only.
    public static string HashToName(int id) {
        lock (s_HashNames) return s_HashNames.TryGetValue(id, out string name) ? name : id.ToString();
    }

    static T Get<T>(Dictionary<int, T> table, int id) => table.TryGetValue(id, out T value) ? value : default(T);

    public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
    public void SetFloat(int id, float value) => m_Floats[id] = value;
    public float GetFloat(string name) => GetFloat(StringToHash(name));
    public float GetFloat(int id) => Get(m_Floats, id);
    public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
    public void SetBool(int id, bool value) => m_Bools[id] = value;
    public bool GetBool(string name) => GetBool(StringToHash(name));
    public bool GetBool(int id) => Get(m_Bools, id);

    // No state machine consumes triggers.
    public void SetTrigger(string name) => SetTrigger(StringToHash(name));
    public void SetTrigger(int id) => m_Triggers[id] = Get(m_Triggers, id) + 1;

    // Stand-in only.
    public bool IsTriggerSet(string name) => Get(m_Triggers, StringToHash(name)) > 0;

    public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;

    public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out float weight) ? weight : layerIndex == 0 ? 1f : 0f;

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new();
    /// <summary>
    /// Always false, and GetCurrentAnimatorStateInfo gives a blank state, since no transitions run
    /// here, unlike Unity.
    /// </summary>
    public bool IsInTransition(int layerIndex) => false;

    // Stand-in only.
    public string Describe() {
        StringBuilder text = new();
        void Add(string part) => text.Append(text.Length > 0 ? " " : string.Empty).Append(part);
        foreach (KeyValuePair<int, float> pair in m_Floats) Add(HashToName(pair.Key) + "=" + pair.Value.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (KeyValuePair<int, bool> pair in m_Bools) Add(HashToName(pair.Key) + "=" + (pair.Value ? "true" : "false"));
        foreach (KeyValuePair<int, int> pair in m_Triggers) Add(HashToName(pair.Key) + "!x" + pair.Value);
        List<int> layers = new(m_LayerWeights.Keys);
        layers.Sort();
        foreach (int layer in layers) Add("layer" + layer + "=" + m_LayerWeights[layer].ToString("0.##", CultureInfo.InvariantCulture));
        return text.ToString();
    }
}

public static class Debug {
    public static void Log(object message) => Console.Out.WriteLine(message);
    /// <summary>
    /// Warnings and errors go to standard output like plain Log messages, with no severity marking,
    /// unlike Unity's console, which tags each by level.
    /// </summary>
    public static void LogWarning(object message) => Console.Out.WriteLine(message);
    public static void LogError(object message) => Console.Out.WriteLine(message);
    public static void LogException(Exception exception) => Console.Out.WriteLine(exception);
    /// <summary>
    /// Draws nothing, unlike Unity, which shows the line in the Scene view.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute {
    public readonly float min, max;
    public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
}
