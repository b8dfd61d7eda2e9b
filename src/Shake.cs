using UnityEngine;

/// <summary>
/// Shakes the object around its place: each frame it moves it up to strength units from where it
/// was when the shake started, less and less, for duration seconds, then puts it back and calls
/// OnFinished. While disabled the shake waits.
/// </summary>
public class Shake : MonoBehaviour
{
	public System.Action OnFinished;

	private float strength;
	private float duration;
	private float timeLeft;
	private Vector3 restPosition;

	public void StartShake(float strength, float duration)
	{
		if (timeLeft <= 0f)
		{
			restPosition = transform.localPosition;
		}
		this.strength = strength;
		this.duration = duration;
		timeLeft = duration;
	}

	public void Reset()
	{
		if (timeLeft > 0f)
		{
			timeLeft = 0f;
			transform.localPosition = restPosition;
		}
	}

	private void Update()
	{
		if (timeLeft <= 0f)
		{
			return;
		}

		timeLeft -= Time.deltaTime;
		if (timeLeft > 0f)
		{
			float fade = duration > 0f ? timeLeft / duration : 0f;
			transform.localPosition = restPosition + (Vector3)(Random.insideUnitCircle * strength * fade);
			return;
		}

		timeLeft = 0f;
		transform.localPosition = restPosition;
		if (OnFinished != null)
		{
			OnFinished();
		}
	}
}
