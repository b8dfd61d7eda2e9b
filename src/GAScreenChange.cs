using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game Analytics Screen Change: Input Class
/// Passes its screen name on to the listed screen changes when clicked.
/// Attach this script to the game object that has the collider component attached.
/// </summary>
public class GAScreenChange : MonoBehaviour
{
	public List<GAScreenChange> overrideThisName;
	public string screenName = "newScreenName";

	/// <summary>
	/// Copies this screenName onto every listed component. A null or empty list does nothing.
	/// </summary>
	private void OnClick()
	{
		if (overrideThisName != null && overrideThisName.Count > 0)
		{
			foreach (GAScreenChange ga in overrideThisName)
			{
				ga.screenName = screenName;
			}
		}
	}
}
