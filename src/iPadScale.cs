/*
 * IsIpad is true for a near 4:3 landscape screen; e.g. 1920×1080 gives 1440, above 1188, so false.
 */
using UnityEngine;

public class iPadScale : MonoBehaviour
{
	public float scale = 0.88f;
	
	void Awake()
	{
	}
	
	public static bool IsIpad()
	{
		float widthBasedOnThreeByFour = Screen.width / 4f * 3;
		if (widthBasedOnThreeByFour < Screen.height * 1.1f &&
		    widthBasedOnThreeByFour > Screen.height * 0.9f)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
