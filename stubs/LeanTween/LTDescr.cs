// Stand-in for LeanTween: LTDescr, one running tween (target, values, time, delay, ease, callbacks).
using System;
using UnityEngine;

public class LTDescr
{
	/// <summary>
	/// Only these nine kinds of tween exist here, while LeanTween also tweens values, alpha, colour
	/// and more.
	/// </summary>
	internal enum Kind
	{
		Move,
		MoveLocalY,
		MoveLocalZ,
		Rotate,
		RotateLocal,
		RotateZ,
		Scale,
		ScaleY,
		DelayedCall
	}

	public LeanTweenType tweenType = LeanTweenType.linear;
	public Action onComplete;
	public Action<Vector3> onUpdateVector3;

	internal readonly GameObject target;
	internal readonly Kind kind;
	internal bool removed;

	private readonly Vector3 to;
	private readonly float time;
	private Vector3 from;
	private float delay;
	private float passed;
	private bool started;
	private bool paused;

	internal LTDescr(GameObject target, Kind kind, Vector3 to, float time)
	{
		this.target = target;
		this.kind = kind;
		this.to = to;
		this.time = time;
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		tweenType = easeType;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public void cancel()
	{
		LeanTween.Remove(this);
	}

	public void pause()
	{
		paused = true;
	}

	public void resume()
	{
		paused = false;
	}

	/// <summary>
	/// Advances by dt. The start value is read when the delay has passed, so a tween queued behind
	/// another on the same object starts where the first one ended. Returns true when finished.
	/// </summary>
	internal bool Advance(float dt)
	{
		if (paused)
		{
			return false;
		}
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return false;
			}
			dt = -delay;
			delay = 0f;
		}
		if (kind == Kind.DelayedCall)
		{
			return true;
		}
		Transform transform = target.transform;
		if (!started)
		{
			from = Read(transform);
			started = true;
		}
		passed += dt;
		float ratio = time > 0f ? Math.Min(passed / time, 1f) : 1f;
		float eased = ratio >= 1f ? 1f : Ease(tweenType, ratio);
		Vector3 value = from + (to - from) * eased;
		Write(transform, value);
		if (onUpdateVector3 != null)
		{
			onUpdateVector3(value);
		}
		return ratio >= 1f;
	}

	private Vector3 Read(Transform transform)
	{
		switch (kind)
		{
			case Kind.Move:
				return transform.position;
			case Kind.MoveLocalY:
				return new Vector3(transform.localPosition.y, 0f, 0f);
			case Kind.MoveLocalZ:
				return new Vector3(transform.localPosition.z, 0f, 0f);
			case Kind.Rotate:
				return transform.eulerAngles;
			case Kind.RotateLocal:
				return transform.localEulerAngles;
			case Kind.RotateZ:
				return new Vector3(transform.eulerAngles.z, 0f, 0f);
			case Kind.Scale:
				return transform.localScale;
			default:
				return new Vector3(transform.localScale.y, 0f, 0f);
		}
	}

	private void Write(Transform transform, Vector3 value)
	{
		Vector3 v;
		switch (kind)
		{
			case Kind.Move:
				transform.position = value;
				break;
			case Kind.MoveLocalY:
				v = transform.localPosition;
				v.y = value.x;
				transform.localPosition = v;
				break;
			case Kind.MoveLocalZ:
				v = transform.localPosition;
				v.z = value.x;
				transform.localPosition = v;
				break;
			case Kind.Rotate:
				transform.eulerAngles = value;
				break;
			case Kind.RotateLocal:
				transform.localEulerAngles = value;
				break;
			case Kind.RotateZ:
				v = transform.eulerAngles;
				v.z = value.x;
				transform.eulerAngles = v;
				break;
			case Kind.Scale:
				transform.localScale = value;
				break;
			case Kind.ScaleY:
				v = transform.localScale;
				v.y = value.x;
				transform.localScale = v;
				break;
		}
	}

	/// <summary>Maps the time ratio 0..1 to the value ratio; every curve starts at 0 and ends at 1.</summary>
	private static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeOutQuad:
				return t * (2f - t);
			case LeanTweenType.easeInSine:
				return 1f - (float)Math.Cos(t * Math.PI / 2);
			case LeanTweenType.easeOutSine:
				return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInOutSine:
				return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
			case LeanTweenType.easeInOutCubic:
				if (t < 0.5f)
				{
					return 4f * t * t * t;
				}
				float u = 2f - 2f * t;
				return 1f - u * u * u / 2f;
			case LeanTweenType.easeSpring:
				// Overshoots past the end (about 1.36 at 40 %) and settles back with shrinking swings.
				return 1f - (float)Math.Cos(t * Math.PI * 2.5) * (1f - t) * (1f - t);
			default:
				return t;
		}
	}
}
