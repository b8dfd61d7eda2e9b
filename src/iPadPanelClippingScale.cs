/*
 * Needs a UIPanel. IsIpad is true when three quarters of the screen width lies strictly within 10%
 * of the height; e.g. 1024×768 gives 768.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class iPadPanelClippingScale : MonoBehaviour
{
	public float scale = 0.88f;

	void Awake()
	{
	}

	public static bool IsIpad()
	{
		float widthBasedOnThreeByFour = Screen.width/4f*3;
		if (    widthBasedOnThreeByFour < Screen.height*1.1f &&
			    widthBasedOnThreeByFour > Screen.height*0.9f)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
