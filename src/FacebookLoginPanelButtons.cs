/*
 * Declares LoginButton and NotNowButton handlers, and both bodies are empty.
 */
using UnityEngine;

public class FacebookLoginPanelButtons : MonoBehaviour
{
	// Methods
	void LoginButton()
	{
	}

	void NotNowButton()
	{
	}
}
