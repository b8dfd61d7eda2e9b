/*
 * Logs a test message when the object receives an OnClick message.
 */
using UnityEngine;

public class NGUIEventTest : MonoBehaviour
{
	private void OnClick()
	{
		DDebug.Log("Test on click");
	}
}
