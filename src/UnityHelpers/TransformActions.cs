// Action library: actions that move, rotate and scale the target's Transform.
using UnityEngine;

namespace UnityHelpers
{
	/// <summary>
	/// Moves to a world position, or to a local one when worldPosition is false.
	/// </summary>
	public class MoveTo : ActionInterval
	{
		readonly Vector3 end;
		readonly bool world;
		Vector3 start;

		public MoveTo(Vector3 position, float duration, bool worldPosition = true, bool unscaled = false) : base(duration, unscaled)
		{
			end = position;
			world = worldPosition;
		}

		protected internal override void Init()
		{
			start = world ? transform.position : transform.localPosition;
		}

		protected internal override void Update(float t)
		{
			Vector3 position = start + (end - start) * t;
			if (world)
			{
				transform.position = position;
			}
			else
			{
				transform.localPosition = position;
			}
		}
	}

	public class MoveLocalTo : MoveTo
	{
		public MoveLocalTo(Vector3 position, float duration, bool unscaled = false) : base(position, duration, false, unscaled)
		{
		}
	}

	/// <summary>
	/// Moves the world position by delta; a curve given for an axis maps the time rate to that
	/// axis's share of the move (linear when null).
	/// </summary>
	public class MoveBy : ActionInterval
	{
		readonly Vector3 delta;
		readonly System.Func<float, float> curveX;
		readonly System.Func<float, float> curveY;
		readonly System.Func<float, float> curveZ;
		Vector3 start;

		public MoveBy(Vector3 delta, float duration, System.Func<float, float> curveX = null, System.Func<float, float> curveY = null, System.Func<float, float> curveZ = null) : base(duration)
		{
			this.delta = delta;
			this.curveX = curveX;
			this.curveY = curveY;
			this.curveZ = curveZ;
		}

		protected internal override void Init()
		{
			start = transform.position;
		}

		protected internal override void Update(float t)
		{
			transform.position = start + new Vector3(
				delta.x * (curveX != null ? curveX(t) : t),
				delta.y * (curveY != null ? curveY(t) : t),
				delta.z * (curveZ != null ? curveZ(t) : t));
		}
	}

	public class MoveLocalBy : ActionInterval
	{
		readonly Vector3 delta;
		Vector3 start;

		public MoveLocalBy(Vector3 delta, float duration) : base(duration)
		{
			this.delta = delta;
		}

		protected internal override void Init()
		{
			start = transform.localPosition;
		}

		protected internal override void Update(float t)
		{
			transform.localPosition = start + delta * t;
		}
	}

	/// <summary>
	/// Moves the world position toward a followed transform, ending stopDistance short of where
	/// it is at that moment.
	/// </summary>
	public class MoveTowards : ActionInterval
	{
		readonly Transform follow;
		readonly float stopDistance;
		Vector3 start;

		public MoveTowards(Transform follow, float duration, float stopDistance) : base(duration)
		{
			this.follow = follow;
			this.stopDistance = stopDistance;
		}

		protected internal override void Init()
		{
			start = transform.position;
		}

		protected internal override void Update(float t)
		{
			Vector3 way = follow.position - start;
			Vector3 end = follow.position - way.normalized * stopDistance;
			transform.position = start + (end - start) * t;
		}
	}

	/// <summary>
	/// Turns by the euler angles about the local axes; whole turns (360) are kept.
	/// </summary>
	public class RotateBy : ActionInterval
	{
		readonly Vector3 angles;
		Quaternion start;

		public RotateBy(Vector3 angles, float duration) : base(duration)
		{
			this.angles = angles;
		}

		protected internal override void Init()
		{
			start = transform.localRotation;
		}

		protected internal override void Update(float t)
		{
			transform.localRotation = start * Quaternion.Euler(angles * t);
		}
	}

	/// <summary>
	/// Turns along the shortest arc to a rotation: the local one when local, else the world one.
	/// </summary>
	public class RotateQuaternionSpherically : ActionInterval
	{
		readonly Quaternion end;
		readonly bool local;
		Quaternion start;

		public RotateQuaternionSpherically(Quaternion rotation, float duration, bool local) : base(duration)
		{
			end = rotation;
			this.local = local;
		}

		protected internal override void Init()
		{
			start = local ? transform.localRotation : transform.rotation;
		}

		protected internal override void Update(float t)
		{
			Quaternion rotation = Quaternion.Slerp(start, end, t);
			if (local)
			{
				transform.localRotation = rotation;
			}
			else
			{
				transform.rotation = rotation;
			}
		}
	}

	public class RotateLocalTo : RotateQuaternionSpherically
	{
		public RotateLocalTo(Vector3 angles, float duration) : base(Quaternion.Euler(angles), duration, true)
		{
		}
	}

	public class ScaleTo : ActionInterval
	{
		readonly Vector3 end;
		Vector3 start;

		public ScaleTo(Vector3 scale, float duration, bool unscaled = false) : base(duration, unscaled)
		{
			end = scale;
		}

		protected internal override void Init()
		{
			start = transform.localScale;
		}

		protected internal override void Update(float t)
		{
			transform.localScale = start + (end - start) * t;
		}
	}

	/// <summary>
	/// Multiplies the local scale per axis by factor.
	/// </summary>
	public class ScaleBy : ActionInterval
	{
		readonly Vector3 factor;
		Vector3 start;

		public ScaleBy(Vector3 factor, float duration) : base(duration)
		{
			this.factor = factor;
		}

		protected internal override void Init()
		{
			start = transform.localScale;
		}

		protected internal override void Update(float t)
		{
			Vector3 end = new Vector3(start.x * factor.x, start.y * factor.y, start.z * factor.z);
			transform.localScale = start + (end - start) * t;
		}
	}
}
