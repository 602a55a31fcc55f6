/*
 * Scrolls the renderer's main texture horizontally at scrollSpeed per second.
 */
using UnityEngine;

public class scroll : MonoBehaviour{
	Material currentMaterial;
	public float scrollSpeed;
	private float offset;

	void Start () {
		currentMaterial = GetComponent<Renderer> ().material;
	}
	void FixedUpdate () {
		offset += scrollSpeed*Time.deltaTime;
		// Wraps the offset, e.g. 1.25 becomes 0.25, so it never grows unbounded.
		offset = offset % 1;
		currentMaterial.mainTextureOffset = new Vector2 (offset, 0);
	}
}
