/*
 * On enable, shows the default webcam in this object's RawImage, starting it if needed, and sets
 * the image width from the camera's aspect ratio, keeping its height.
 */
using UnityEngine;

public class WebCam : MonoBehaviour {
	
	private WebCamTexture webcamTexture;
	private UnityEngine.UI.RawImage image;
	
	void OnEnable () {
		if(image == null)
			image = GetComponent<UnityEngine.UI.RawImage>();
        // The texture is made once and reused on later enables.
        if(webcamTexture == null)
			webcamTexture = new WebCamTexture();
		
		image.texture = webcamTexture;
		if(!webcamTexture.isPlaying)
			webcamTexture.Play();
		float aspectRatio = webcamTexture.width / (float)webcamTexture.height;
		Vector2 size = image.rectTransform.sizeDelta;
		size.x = aspectRatio * size.y;
		image.rectTransform.sizeDelta = size;
	}
}
