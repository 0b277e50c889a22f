/*
 * Letterboxes the camera on screens narrower than 16:9 by shrinking the viewport height and
 * centring it vertically.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraLetterbox : MonoBehaviour {
	void Start() {
		float nativeAspect = 16.0f/9.0f; // i.e. 1920x1080
		float current = (float)Screen.width/Screen.height;
		
		// For example, 4:3 gives 1.333 / 1.778 = 0.75, so the height becomes 0.75 and y becomes
		// 0.125.
		float letterbox = current/nativeAspect;
		
		Camera cam = GetComponent<Camera>();
		
		if (letterbox < 1) {
			Rect rect = cam.rect;
			rect.width = 1.0f;
			rect.height = letterbox;
			rect.x = 0;
			rect.y = (1.0f-letterbox)/2.0f;
			cam.rect = rect;
			
			if (cam.orthographic) {
				cam.orthographicSize = letterbox * 100.0f;
			}
		}
	}
}
