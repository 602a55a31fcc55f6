// Stand-in for Unity's Input, KeyCode and Touch: state set by the host through EngineStandIn, sampled once per frame.
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode {
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
    Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
}

public struct Touch {
    public int fingerId;
}

public static class Input {
    static readonly HashSet<KeyCode> s_Held = new(), s_Taps = new();
    static HashSet<KeyCode> s_Now = new(), s_Before = new();
    static float s_PendingX, s_PendingY, s_MouseX, s_MouseY;

    public static Vector3 mousePosition;

    internal static void Clear() {
        s_Held.Clear();
        s_Taps.Clear();
        s_Now.Clear();
        s_Before.Clear();
        s_PendingX = s_PendingY = s_MouseX = s_MouseY = 0f;
        mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
    }

    internal static void SetHeld(KeyCode key, bool held) {
        if (held) s_Held.Add(key);
        else s_Held.Remove(key);
    }

    internal static void Tap(KeyCode key) => s_Taps.Add(key);

    internal static void Move(float dx, float dy) {
        s_PendingX += dx;
        s_PendingY += dy;
        mousePosition += new Vector3(dx, dy, 0f);
    }

    internal static void NextFrame() {
        s_Before = s_Now;
        // A key tapped again in the frame right after a tap is pressed anew (down again), not held for two frames.
        foreach (KeyCode key in s_Taps) if (!s_Held.Contains(key)) s_Before.Remove(key);
        s_Now = new HashSet<KeyCode>(s_Held);
        s_Now.UnionWith(s_Taps);
        s_Taps.Clear();
        s_MouseX = s_PendingX;
        s_MouseY = s_PendingY;
        s_PendingX = s_PendingY = 0f;
    }

    public static bool GetKey(KeyCode key) => s_Now.Contains(key);
    public static bool GetKeyDown(KeyCode key) => s_Now.Contains(key) && !s_Before.Contains(key);
    public static bool GetKeyUp(KeyCode key) => !s_Now.Contains(key) && s_Before.Contains(key);
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

    /// <summary>
    /// Keyboard axes jump straight to -1, 0 or 1 without Unity's gravity and sensitivity smoothing,
    /// and the mouse axes give the raw summed movement.
    /// </summary>
    public static float GetAxis(string axisName) => axisName switch {
        "Horizontal" => Direction(KeyCode.D, KeyCode.RightArrow) - Direction(KeyCode.A, KeyCode.LeftArrow),
        "Vertical" => Direction(KeyCode.W, KeyCode.UpArrow) - Direction(KeyCode.S, KeyCode.DownArrow),
        "Mouse X" => s_MouseX,
        "Mouse Y" => s_MouseY,
        _ => throw new UnityException("Input Axis " + axisName + " is not setup.")
    };

    static float Direction(KeyCode key, KeyCode arrow) => GetKey(key) || GetKey(arrow) ? 1f : 0f;

    /// <summary>
    /// Always 0, so touch input can't be simulated, unlike Unity on a touch screen.
    /// </summary>
    public static int touchCount => 0;
    public static Touch GetTouch(int index) => throw new UnityException("Index out of bounds.");
}
