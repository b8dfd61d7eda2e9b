using UnityEngine;

/// <summary>
/// Button that can be used to toggle the active state of the target object.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// The object is set to the state value on click, so it does not flip between states.
	/// </summary>
	public GameObject target;
	public bool state = true;

	void OnClick ()
	{
		if (target != null) NGUITools.SetActive(target, state);
	}
}
