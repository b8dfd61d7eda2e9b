using UnityEngine;

/*
	Resizes label in devices with smaller aspect ratio
*/
public class RatioScaleFix : MonoBehaviour {
	static Vector3 preferedScale = Vector3.one;

	void Awake()
	{
		if (IsNarrow ()) {
			transform.localScale = preferedScale;
		}
	}
		
	// return narrow value
	public static bool IsNarrow()
	{
		float realRatio = (float)Screen.width / (float)Screen.height;

		if (realRatio < 1.77f) {
			// A 4:3 screen (1.33) gives a scale of about 0.75.
			float ratio = realRatio / 1.77f;
			preferedScale = new Vector3 (ratio, ratio, ratio);
			return true;
		} else {
			preferedScale = Vector3.one;
			return false;
		}
	}
}
