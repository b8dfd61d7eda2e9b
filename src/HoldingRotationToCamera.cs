using UnityEngine;

/// <summary>
/// Keeps the object turned toward the main camera about the vertical axis, at rotationSpeed
/// degrees per second, or at once with forceRotate.
/// </summary>
public class HoldingRotationToCamera : MonoBehaviour
{
	public bool forceRotate;
	public float rotationSpeed = 360f;

	private void LateUpdate()
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return;
		}

		Vector3 toCamera = camera.transform.position - transform.position;
		toCamera.y = 0f;
		if (toCamera.sqrMagnitude < 0.0001f)
		{
			return;
		}

		Quaternion target = Quaternion.LookRotation(toCamera);
		transform.rotation = forceRotate ? target : Quaternion.RotateTowards(transform.rotation, target, rotationSpeed * Time.deltaTime);
	}
}
