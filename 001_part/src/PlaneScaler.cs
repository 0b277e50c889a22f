/*
 * Scales the object's local scale by the screen aspect over NativeRatio; for example, a 4:3 screen
 * gives a factor of 0.75.
 */
using UnityEngine;

public class PlaneScaler : MonoBehaviour {
	Stats stats;

	public float NativeRatio = 16.0f/9.0f;

	// Use this for initialization
	void Start () {
		float ratio = ((float)Screen.width)/Screen.height;
	
		Vector3 vec = transform.localScale;
		vec.x *= ratio / NativeRatio;
		vec.y *= ratio / NativeRatio;
		vec.z *= ratio / NativeRatio;
		transform.localScale = vec;
	}
}
