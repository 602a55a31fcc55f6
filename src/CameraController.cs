using ControlFreak2;
using UnityEngine;

/// <summary>
/// Mouse look for the local player: yaw and a clamped pitch on this transform, which the player
/// turns and moves toward.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Camera fpsCamera;
    public Camera tpsCamera;
    public float heightOffset = 1.6f;
    public float aimOffset = 0.5f;
    public float sensitivity = 2f;
    public float minPitch = -80f, maxPitch = 80f;

    float yaw;
    float pitch;

    public void Initialize()
    {
        yaw = transform.eulerAngles.y;

        if (transform.root.GetComponent<PhotonView>().isMine)
        {
            CFCursor.lockState = CursorLockMode.Locked;
            CFCursor.visible = false;
        }
    }

    void Update()
    {
        // Like the player's other input, the view stays still while paused or in the inventory.
        if (GUIMaster.isPaused || Inventory.Instance.IsOpen)
            return;

        yaw += CF2Input.GetAxis("Mouse X") * sensitivity;
        pitch = Mathf.Clamp(pitch - CF2Input.GetAxis("Mouse Y") * sensitivity, minPitch, maxPitch);
        transform.rotation = Quaternion.Euler(pitch, yaw, 0);
    }
}
