/*
 * Dispatches the showMysteryBox event once, with a null callback, when the object starts.
 */
using UnityEngine;

public class ShowMysteryBoxAtStart : MonoBehaviour 
{
	void Start()
	{
		Evt<System.Action>.Dispatch("showMysteryBox", null);
	}
}
