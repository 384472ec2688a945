/*
 * Turns off positional tracking and automatic XR camera tracking for this camera on Awake, then
 * loads SceneToLoad in Start if it is set.
 */
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.SceneManagement;

public class Setup : MonoBehaviour {

    public string SceneToLoad;
	// Use this for initialization
	void Awake () {
        InputTracking.disablePositionalTracking = true;
        XRDevice.DisableAutoXRCameraTracking(GetComponent<Camera>(), true);
	}
	
	void Start () {
        if (!string.IsNullOrEmpty(SceneToLoad))
        {
            SceneManager.LoadScene(SceneToLoad);
        }
	}
}
