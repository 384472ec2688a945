/*
 * Each frame, flips the active state of every listed object whose key went down that frame; a key
 * listed twice toggles both targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleWithButtons : MonoBehaviour {

	[System.Serializable]
	public class ToggleTarget{
		public KeyCode key;
		public GameObject target;
	}
	
	[SerializeField]
	public List<ToggleTarget> Keys = new List<ToggleTarget>();
	
	void Update () {
		foreach(ToggleTarget tTarget in Keys){
			if(Input.GetKeyDown(tTarget.key)){
				tTarget.target.SetActive(!tTarget.target.activeSelf);
			}
		}
	}
}
