// Stand-in for the Unity engine: Rigidbody and ConstantForce (state only, no simulation).
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		Interpolate = 1
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0
	}

	/// Keeps its settings; forces change velocity and angularVelocity as one physics step of
	/// Time.fixedDeltaTime would, but nothing moves the transform.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public bool detectCollisions = true;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;

		Vector3 Change(Vector3 amount)
		{
			float m = mass > 0f ? mass : 1f;
			return amount * (Time.fixedDeltaTime / m);
		}

		public void AddForce(Vector3 force)
		{
			if (isKinematic) return;
			velocity += Change(force);
		}

		public void AddTorque(Vector3 torque)
		{
			if (isKinematic) return;
			angularVelocity += Change(torque);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 pos = transform != null ? transform.position : Vector3.zero;
			Vector3 dir = pos - explosionPosition;
			float dist = dir.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce(dir.normalized * explosionForce * falloff);
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 torque;
	}
}
