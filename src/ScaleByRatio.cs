/*
 * At start, scales the object uniformly in x and y to Scale when the screen aspect ratio is below
 * 1.6, and otherwise resets its scale to one.
 */
using UnityEngine;
using UnityHelpers;

public class ScaleByRatio : MonoBehaviour {
	[Range(0.5f, 1f)] public float Scale;

	void Start () {
		
		float ratio = (float)Screen.width / Screen.height;
		if (ratio < 1.6f) {
			transform.localScale = new Vector3 (Scale, Scale, 1);	
		} else {
			transform.localScale = new Vector3 (1, 1, 1);	
		}

	}
}
