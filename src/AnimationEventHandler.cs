/*
 * Passes a named trigger on to the Animator in toTrigger.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
	public Animator toTrigger;
	
	public void SetAnimTrigger( string triggerName)
	{
		toTrigger.SetTrigger( triggerName);
	}
}
