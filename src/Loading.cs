using UnityEngine;

public class Loading : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Keeps this object's GameObject alive across scene loads instead of unloading it with the
        // scene.
        DontDestroyOnLoad(this);	    
	}	
}
