// Stand-in for the Edelweiss decal samples' ProjectorRotationUtility: the rotation that points a projector along a direction.
using UnityEngine;

public static class ProjectorRotationUtility
{
	/// <summary>
	/// A rotation whose local down axis (-Y, the projection axis) runs along projectionDirection and
	/// whose local forward leans toward up (another axis when up is parallel to the direction).
	/// </summary>
	public static Quaternion ProjectorRotation(Vector3 projectionDirection, Vector3 up)
	{
		Vector3 direction = projectionDirection.normalized;
		Vector3 forward = up - direction * Vector3.Dot(up, direction);
		if (forward.sqrMagnitude < 1e-6f)
		{
			forward = Vector3.forward - direction * Vector3.Dot(Vector3.forward, direction);
			if (forward.sqrMagnitude < 1e-6f)
			{
				forward = Vector3.right - direction * Vector3.Dot(Vector3.right, direction);
			}
		}
		return Quaternion.LookRotation(forward, -direction);
	}
}
