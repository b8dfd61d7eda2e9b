// Stand-in for LeanTween: the static calls that start and cancel tweens, run by a hidden object's Update on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
	private static readonly List<LTDescr> tweens = new List<LTDescr>();
	private static LeanTweenRunner runner;

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, LTDescr.Kind.Move, to, time);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, LTDescr.Kind.MoveLocalY, new Vector3(to, 0f, 0f), time);
	}

	public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, LTDescr.Kind.MoveLocalZ, new Vector3(to, 0f, 0f), time);
	}

	/// <summary>Turns the world Euler angles to the given ones, each angle moving in a straight line.</summary>
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, LTDescr.Kind.Rotate, to, time);
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, LTDescr.Kind.RotateLocal, to, time);
	}

	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, LTDescr.Kind.RotateZ, new Vector3(to, 0f, 0f), time);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, LTDescr.Kind.Scale, to, time);
	}

	public static LTDescr scaleY(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, LTDescr.Kind.ScaleY, new Vector3(to, 0f, 0f), time);
	}

	/// <summary>Calls back after the delay, unless the object is destroyed or the tween cancelled first.</summary>
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		LTDescr tween = Add(gameObject, LTDescr.Kind.DelayedCall, Vector3.zero, 0f);
		tween.setDelay(delayTime);
		tween.onComplete = callback;
		return tween;
	}

	/// <summary>Stops every tween on the object where it is, without completion callbacks.</summary>
	public static void cancel(GameObject gameObject)
	{
		for (int i = tweens.Count - 1; i >= 0; i--)
		{
			if (tweens[i].target == gameObject)
			{
				tweens[i].removed = true;
				tweens.RemoveAt(i);
			}
		}
	}

	internal static void Remove(LTDescr tween)
	{
		tween.removed = true;
		tweens.Remove(tween);
	}

	private static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, Vector3 to, float time)
	{
		// A runner destroyed with the world (the engine's reset) takes its tweens with it.
		if (runner == null)
		{
			tweens.Clear();
			GameObject go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTweenRunner>();
		}
		LTDescr tween = new LTDescr(gameObject, kind, to, time);
		tweens.Add(tween);
		return tween;
	}

	/// <summary>
	/// One frame for all tweens. Tweens started by callbacks begin on the next frame; tweens whose
	/// object is gone are dropped.
	/// </summary>
	internal static void Update(float dt)
	{
		LTDescr[] running = tweens.ToArray();
		foreach (LTDescr tween in running)
		{
			if (tween.removed)
			{
				continue;
			}
			if (tween.target == null)
			{
				Remove(tween);
				continue;
			}
			if (tween.Advance(dt))
			{
				Remove(tween);
				if (tween.onComplete != null)
				{
					tween.onComplete();
				}
			}
		}
	}
}

/// <summary>The hidden component that runs the tweens each frame.</summary>
public class LeanTweenRunner : MonoBehaviour
{
	private void Update()
	{
		LeanTween.Update(Time.deltaTime);
	}
}
