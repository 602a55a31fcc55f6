/*
 * Caps the game at 30 frames per second once this component wakes.
 */
using UnityEngine;

public class Limit30FPS : MonoBehaviour {
	private void Awake () {
	    Application.targetFrameRate = 30;	
	}
}
