using UnityEngine;

/// <summary>
/// Shakes the camera when the player is hit: for duration seconds the camera controller adds a
/// fading rotation offset (degrees) and a push away from the hit to the camera's position.
/// </summary>
public class CameraShaker : MonoBehaviour
{
	public float duration = 0.3f;
	public float rotationAmplitude = 2f;
	public float positionAmplitude = 0.05f;

	private float timeLeft;
	private Vector3 push;

	public Vector3 ShakeRotationOffset { get; private set; }

	public Vector3 ShakePositionOffset { get; private set; }

	public void Shake(Vector3 hitPosition)
	{
		push = (transform.position - hitPosition).normalized;
		timeLeft = duration;
	}

	private void Update()
	{
		if (timeLeft <= 0f)
		{
			ShakeRotationOffset = Vector3.zero;
			ShakePositionOffset = Vector3.zero;
			return;
		}

		timeLeft = Mathf.Max(timeLeft - Time.deltaTime, 0f);
		float strength = duration > 0f ? timeLeft / duration : 0f;
		ShakeRotationOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * rotationAmplitude * strength;
		ShakePositionOffset = push * positionAmplitude * strength;
	}
}
