using UnityEngine;

/// <summary>
/// Shows its targets while the UIToggle of its object is on; OnToggle applies the current value.
/// </summary>
public class ToggleActivator : MonoBehaviour
{
	public GameObject[] targets;

	public void OnToggle()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		bool on = toggle != null && toggle.value;
		foreach (GameObject target in targets)
		{
			target.SetActive(on);
		}
	}
}
