using UnityEngine;

/// <summary>
/// Game Analytics Button: Input Class
/// Counts the clicks of a trackable button.
/// Attach this script to the game object that has the collider component attached.
/// </summary>
public class GAButton : MonoBehaviour
{
	public string category = "UI_ACTION";
	public string action = "button_click";
	public string buttonName = "buttonName";
	public bool colliderIsNotAnTrackableButton = false;
	public bool logJustOnce = false;
	private int logCount = 0;
	public long optionalValue = 0;

	/// <summary>
	/// Columns flagged as not trackable never count. With logJustOnce, the counter stops at 1.
	/// </summary>
	private void OnClick()
	{
		if (!colliderIsNotAnTrackableButton)
		{
			if (!logJustOnce || logCount == 0)
			{
				logCount++;
			}
		}
	}
}
