/*
 * Spins the object by the first touch's drag each frame. A vertical drag the height of the screen
 * turns it -180 degrees about x, and a horizontal drag the width of the screen turns it -360
 * degrees about y.
 */
using UnityEngine;

public class TouchSpin : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            Vector3 rot = this.transform.localRotation.eulerAngles;
            rot += new Vector3((-180f * touch.deltaPosition.y) / Screen.height,
                (-360f * touch.deltaPosition.x) / Screen.width,
                0
                );
            this.transform.localRotation = Quaternion.Euler(rot);
        }
	}
}
