using UnityEngine;

/// <summary>
/// Marks a panel that takes swipes; SkinPanel switches it off while the skins are shown and back on
/// when they close. A vertical swipe sends SwipeUpDetected or SwipeDownDetected to this object.
/// </summary>
public class SwipeDetect : MonoBehaviour
{
	private const float minSwipeDistance = 50f;

	private Vector3 startPosition;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			startPosition = Input.mousePosition;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			Vector3 delta = Input.mousePosition - startPosition;
			if (Mathf.Abs(delta.y) >= minSwipeDistance && Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
			{
				SendMessage(delta.y > 0f ? "SwipeUpDetected" : "SwipeDownDetected", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
