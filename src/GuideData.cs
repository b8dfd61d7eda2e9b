using UnityEngine;

/// <summary>
/// One step of a main menu guide (MenuGuideManager): after delayTime it shows the localized hint,
/// highlights a target found directly or by path under the manager, and optionally points an arrow
/// at it. The step advances on a tap of the screen (touchScreenSkip) or of the target
/// (highLightTargetSkip).
/// </summary>
[System.Serializable]
public class GuideData
{
	public GameObject highLightTargetObj;
	public string highLightTargetPath = string.Empty;
	public float delayTime;
	public string localizeKey = string.Empty;
	public bool touchScreenSkip;
	public bool highLightTargetSkip;
	public bool showArrow;
	public Vector3 arrowOffset = Vector3.zero;
}
