/*
 * Writes text to the Text component of the most recently awakened instance; Print is ignored
 * before any Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayInfo : MonoBehaviour {

	private static DisplayInfo _Instance;
	private Text text;

	// Use this for initialization
	void Awake () {
		_Instance = this;
		text = GetComponent<Text> ();
	}
	
	public static void Print(string txt){
		if (_Instance != null) {
			_Instance.text.text = txt;
		}
	}
}
