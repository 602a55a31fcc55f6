/*
 * Each physics step, eases the object's rotation toward where the pointer's camera ray meets the
 * horizontal plane at its height.
 */
using UnityEngine;
using ControlFreak2;

public class headlook : MonoBehaviour {
	public float speed;

	void FixedUpdate () {
		Plane targetPlane = new Plane (Vector3.up, transform.position);
		Ray ray = Camera.main.ScreenPointToRay (CF2Input.mousePosition);

		float distance = 0f;
		// Rotation stays unchanged when the ray is parallel to the plane or points away from it.
		if (targetPlane.Raycast (ray, out distance)) {
			Vector3 target = ray.GetPoint (distance);
			Quaternion targetRot = Quaternion.LookRotation (target - transform.position);
			transform.rotation = Quaternion.Slerp (transform.rotation, targetRot, speed * Time.deltaTime);
		}
	}
}
