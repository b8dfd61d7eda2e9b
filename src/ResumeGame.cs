using UnityHelpers;
using UnityEngine;

/// <summary>
/// The pause menu's resume button: a tap, or InvokeClick from code, closes the pause menu and
/// resumes the mission.
/// </summary>
public class ResumeGame : MonoBehaviour
{
	private void OnClick()
	{
		InvokeClick();
	}

	public void InvokeClick()
	{
		if (MonoSingleton<PlayerManager>.exists)
		{
			MonoSingleton<PlayerManager>.instance.HidePause();
		}
	}
}
