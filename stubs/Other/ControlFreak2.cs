// Stand-in for Control Freak 2's CF2Input and CFCursor: every call is handed on to UnityEngine.Input and Cursor.
using UnityEngine;

namespace ControlFreak2;

/// <summary>
/// In Control Freak 2, touch controls can also drive these values; here only keyboard and mouse do.
/// </summary>
public static class CF2Input {
    public static Vector3 mousePosition => Input.mousePosition;
    public static bool GetKey(KeyCode key) => Input.GetKey(key);
    public static bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
    public static bool GetKeyUp(KeyCode key) => Input.GetKeyUp(key);
    public static float GetAxis(string axisName) => Input.GetAxis(axisName);
    public static bool GetMouseButton(int button) => Input.GetMouseButton(button);
    public static bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
    public static bool GetMouseButtonUp(int button) => Input.GetMouseButtonUp(button);
}

public static class CFCursor {
    public static CursorLockMode lockState { get => Cursor.lockState; set => Cursor.lockState = value; }
    public static bool visible { get => Cursor.visible; set => Cursor.visible = value; }
}
