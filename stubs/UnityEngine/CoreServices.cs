// Stand-in for Unity's Time, Application, Screen, Cursor, Resources and PlayerPrefs (simulated time, file-backed prefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

// Simulated: 1/targetFrameRate per frame.
public static class Time {
    public static float time => (float)EngineStandIn.time;
    public static float deltaTime { get; internal set; }
    public static int frameCount { get; internal set; }
}

public static class Application {
    public static int targetFrameRate = -1;
}

public static class Screen {
    /// <summary>
    /// Fixed at 1280 by 720 whatever the host window is, while Unity reports the real screen or
    /// window size.
    /// </summary>
    public static int width => 1280;
    public static int height => 720;
}

public enum CursorLockMode { None, Locked, Confined }

public static class Cursor {
    public static CursorLockMode lockState = CursorLockMode.None;
    public static bool visible = true;
}

public static class Resources {
    public static T Load<T>(string path) where T : Object => Load(path) as T;
    /// <summary>
    /// Looks only in assets registered through EngineStandIn, by exact key, while Unity searches
    /// Resources folders; a missing path gives null in both.
    /// </summary>
    public static Object Load(string path) => EngineStandIn.assets.TryGetValue(path, out Object asset) ? asset : null;
}

// File lines: type<TAB>key<TAB>value.
public static class PlayerPrefs {
    static Dictionary<string, object> s_Values;

    static string FilePath => Path.Combine(EngineStandIn.DataFolder, "playerprefs.txt");

    static Dictionary<string, object> Values {
        get {
            if (s_Values == null) Load();
            return s_Values;
        }
    }

    internal static void Load() {
        s_Values = new Dictionary<string, object>();
        if (!File.Exists(FilePath)) return;
        foreach (string line in File.ReadAllLines(FilePath)) {
            string[] parts = line.Split('\t');
            if (parts.Length != 3) continue;
            string key = Unescape(parts[1]), value = Unescape(parts[2]);
            s_Values[key] = parts[0] == "i" ? (object)int.Parse(value, CultureInfo.InvariantCulture)
                : parts[0] == "f" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
        }
    }

    /// <summary>
    /// Writes a text file in the data folder, where Unity keeps prefs in a platform store such as
    /// the Windows registry.
    /// </summary>
    public static void Save() {
        StringBuilder text = new();
        foreach (KeyValuePair<string, object> pair in Values) {
            string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
            string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
        }
        Directory.CreateDirectory(EngineStandIn.DataFolder);
        File.WriteAllText(FilePath, text.ToString());
    }

    static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

    static string Unescape(string s) {
        StringBuilder result = new();
        for (int i = 0; i < s.Length; i++) {
            if (s[i] == '\\' && i + 1 < s.Length) {
                i++;
                result.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
            } else {
                result.Append(s[i]);
            }
        }
        return result.ToString();
    }

    public static bool HasKey(string key) => Values.ContainsKey(key);
    public static void DeleteKey(string key) => Values.Remove(key);
    public static void DeleteAll() => Values.Clear();
    public static void SetInt(string key, int value) => Values[key] = value;
    public static void SetFloat(string key, float value) => Values[key] = value;
    public static void SetString(string key, string value) => Values[key] = value ?? "";
    public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object value) && value is float f ? f : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
}
