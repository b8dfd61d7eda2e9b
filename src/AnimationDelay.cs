/*
 * Plays the attached Animation after delay seconds, using a delayed call scheduled in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationDelay : MonoBehaviour
{
	public float delay;

	private Animation animationComponent;

	void Start()
	{
		UnityHelpers.Delayed.Call(delay, new UnityHelpers.Call.Delegate(EnableAnimation), null);
		animationComponent = GetComponent<Animation>();
	}

	void EnableAnimation()
	{
		animationComponent.Play();
	}
}
