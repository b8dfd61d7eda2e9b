// Action library: the manager that advances running actions each frame, and Delayed.
using UnityEngine;
using System.Collections.Generic;

namespace UnityHelpers
{
	/// <summary>
	/// Advances every started action once per frame, from the frame after its start. It is kept
	/// across scene loads; an action whose target has been destroyed is dropped without onAbort.
	/// </summary>
	public class ActionManager : MonoSingleton<ActionManager>
	{
		readonly List<Action> running = new List<Action>();

		public override void Init()
		{
			DontDestroyOnLoad(gameObject);
		}

		internal void Add(Action action)
		{
			if (!running.Contains(action))
			{
				running.Add(action);
			}
		}

		internal void Remove(Action action)
		{
			running.Remove(action);
		}

		void Update()
		{
			foreach (Action action in running.ToArray())
			{
				if (!running.Contains(action))
				{
					continue;
				}
				if (action.hasTarget && action.target == null)
				{
					running.Remove(action);
					continue;
				}
				if (action.pause || action.startFrame == Time.frameCount)
				{
					continue;
				}
				int run = action.run;
				float rest = 0;
				try
				{
					rest = action.Tick(Time.deltaTime, Time.unscaledDeltaTime);
				}
				finally
				{
					// An action restarted from its own callback keeps running; one whose step threw ends.
					if (rest >= 0 && action.run == run)
					{
						running.Remove(action);
					}
				}
			}
		}

		/// <summary>
		/// Aborts every running action started on target, calling their onAbort.
		/// </summary>
		public static void AbortTarget(GameObject target)
		{
			if (!exists)
			{
				return;
			}
			foreach (Action action in instance.running.ToArray())
			{
				if (action.hasTarget && ReferenceEquals(action.target, target))
				{
					action.Abort();
				}
			}
		}

		/// <summary>
		/// Pauses the running actions whose target holds a component of one of the types.
		/// </summary>
		public static void PauseTypes<T1, T2>()
		{
			SetPause(true, typeof(T1), typeof(T2));
		}

		public static void PauseTypes<T1, T2, T3, T4>()
		{
			SetPause(true, typeof(T1), typeof(T2), typeof(T3), typeof(T4));
		}

		public static void ResumeTypes<T1, T2>()
		{
			SetPause(false, typeof(T1), typeof(T2));
		}

		public static void ResumeTypes<T1, T2, T3, T4>()
		{
			SetPause(false, typeof(T1), typeof(T2), typeof(T3), typeof(T4));
		}

		static void SetPause(bool pause, params System.Type[] types)
		{
			if (!exists)
			{
				return;
			}
			foreach (Action action in instance.running)
			{
				if (!action.hasTarget || action.target == null)
				{
					continue;
				}
				foreach (System.Type type in types)
				{
					if (action.target.GetComponent(type) != null)
					{
						action.pause = pause;
					}
				}
			}
		}
	}

	public static class Delayed
	{
		/// <summary>
		/// Calls func after delay seconds of game time: a started Sequence of DelayTime and Call,
		/// dropped with its target. A delay of zero or less calls on the next frame.
		/// </summary>
		public static Sequence Call(float delay, UnityHelpers.Call.Delegate func, GameObject target = null)
		{
			Sequence sequence = new Sequence(new DelayTime(delay), new UnityHelpers.Call(func));
			sequence.Start(target);
			return sequence;
		}
	}
}
