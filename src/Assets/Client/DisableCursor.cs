using UnityEngine;

public class DisableCursor : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
        // Hides the system cursor once, when this component starts.
        Cursor.visible = false;
	}
}
