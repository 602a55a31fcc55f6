using UnityEngine;

/// <summary>
/// Moves the FPS weapon holder each frame toward the local position set by SetSway.
/// </summary>
public class WeaponSwayScript : MonoBehaviour
{
    public float speed = 10f;

    Vector3 swayPosition;

    void Awake()
    {
        swayPosition = transform.localPosition;
    }

    public void SetSway(Vector3 localPosition)
    {
        swayPosition = localPosition;
    }

    void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, swayPosition, speed * Time.deltaTime);
    }
}
