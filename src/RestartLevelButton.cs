/*
 * On click, restarts the current level through PlayerManager.
 */
using UnityEngine;

public class RestartLevelButton : MonoBehaviour
{
	void OnClick()
	{
		PlayerManager.instance.RestartCurrentLevel();
	}
}
