/*
 * Spins the object 360° around axis repeatedly while enabled; setting right to true gives the
 * negative direction.
 */
using UnityEngine;
using UnityHelpers;

public class SimpleRotateItem : MonoBehaviour 
{
	public Vector3 axis = Vector3.up;
	public float duration = 10;
	public float randomDuration = 0;
	public float randomStartAngle = 0;
	public bool right = true;

	private RepeatForever action;

	void OnEnable()
	{
		// Starts at a random turn of up to ±randomStartAngle about local Y. Each turn lasts a
		// random time, so duration 10 with randomDuration 2 gives 8 to 12 s.
		var randomAngle = Random.Range(-randomStartAngle, randomStartAngle);
		this.gameObject.transform.Rotate(new Vector3(0, 1, 0), randomAngle);
		var randomDur = Random.Range(duration - randomDuration, duration + randomDuration);
		this.action = new RepeatForever(new RotateBy(axis * (right ? -1 : 1) * 360, randomDur));
		this.action.Start(this.gameObject);
	}

	/// <summary>
	/// Restarts the spin with a new random duration, but does not pick a new start angle.
	/// </summary>
	public void Reset()
	{
		if(this.action != null)
		{
			this.action.Abort();
		}
		var randomDur = Random.Range(duration - randomDuration, duration + randomDuration);
		this.action = new RepeatForever(new RotateBy(axis * (right ? -1 : 1) * 360, randomDur));
		this.action.Start(this.gameObject);
	}

	void OnDisable()
	{
		this.action.Abort();
		this.action = null;
	}
}
