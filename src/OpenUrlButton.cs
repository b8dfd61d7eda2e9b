/*
 * Opens the configured url through Application.OpenURL when an OnClick message arrives.
 */
using UnityEngine;

public class OpenUrlButton : MonoBehaviour
{
	public string url;

	private void OnClick()
	{
		Application.OpenURL(url);
	}
}
