// Action library: calls, waits, values and the actions that combine other actions.
using UnityEngine;
using System.Collections.Generic;

namespace UnityHelpers
{
	public class Call : ActionInstant
	{
		public delegate void Delegate();

		readonly Delegate func;

		public Call(Delegate func)
		{
			this.func = func;
		}

		protected override void Run()
		{
			func();
		}
	}

	public class DelayTime : ActionInterval
	{
		public DelayTime(float duration) : base(duration)
		{
		}

		protected internal override void Update(float t)
		{
		}
	}

	/// <summary>
	/// Feeds the value running from from to to (through the eases around it) to callback.
	/// </summary>
	public class UpdateValue : ActionInterval
	{
		readonly float from;
		readonly float to;
		readonly System.Action<float> callback;

		public UpdateValue(float from, float to, float duration, System.Action<float> callback, bool unscaled = false) : base(duration, unscaled)
		{
			this.from = from;
			this.to = to;
			this.callback = callback;
		}

		protected internal override void Update(float t)
		{
			callback(from + (to - from) * t);
		}
	}

	/// <summary>
	/// Runs its actions one after another on its target; the time left when one ends goes to
	/// the next, and instant ones run in the same frame.
	/// </summary>
	public class Sequence : Action
	{
		readonly List<Action> actions;
		int index;

		public Sequence(params Action[] actions)
		{
			this.actions = new List<Action>(actions);
		}

		public void AddAction(Action action)
		{
			actions.Add(action);
		}

		protected override void Begin()
		{
			index = 0;
			foreach (Action action in actions)
			{
				action.Restart(target);
			}
		}

		protected override float Step(float dt, float udt)
		{
			float left = 1;
			while (index < actions.Count)
			{
				float rest = actions[index].Tick(dt * left, udt * left);
				if (rest < 0)
				{
					return -1;
				}
				left *= rest;
				index++;
			}
			return left;
		}
	}

	/// <summary>
	/// Runs its intervals together for the longest one's duration; each ends at its own
	/// duration.
	/// </summary>
	public class Simultaneity : ActionInterval
	{
		readonly ActionInterval[] actions;

		public Simultaneity(params ActionInterval[] actions) : base(Longest(actions), AllUnscaled(actions))
		{
			this.actions = actions;
		}

		static float Longest(ActionInterval[] actions)
		{
			float longest = 0;
			foreach (ActionInterval action in actions)
			{
				longest = Mathf.Max(longest, action.duration);
			}
			return longest;
		}

		static bool AllUnscaled(ActionInterval[] actions)
		{
			foreach (ActionInterval action in actions)
			{
				if (!action.unscaled)
				{
					return false;
				}
			}
			return actions.Length > 0;
		}

		protected internal override void Init()
		{
			foreach (ActionInterval action in actions)
			{
				action.target = target;
				action.Init();
			}
		}

		protected internal override void Update(float t)
		{
			foreach (ActionInterval action in actions)
			{
				action.Update(action.duration > 0 ? Mathf.Min(1, t * duration / action.duration) : 1);
				if (action.onUpdate != null)
				{
					action.onUpdate();
				}
			}
		}
	}

	/// <summary>
	/// Restarts its action each time it ends, until aborted.
	/// </summary>
	public class RepeatForever : Action
	{
		readonly Action action;

		public RepeatForever(Action action)
		{
			this.action = action;
		}

		protected override void Begin()
		{
			action.Restart(target);
		}

		protected override float Step(float dt, float udt)
		{
			// The bound keeps an action without duration from looping for ever in one frame.
			for (int i = 0; i < 100; i++)
			{
				float rest = action.Tick(dt, udt);
				if (rest < 0)
				{
					break;
				}
				action.Restart(target);
				if (rest == 0)
				{
					break;
				}
				dt *= rest;
				udt *= rest;
			}
			return -1;
		}
	}

	/// <summary>
	/// Runs its call every frame until aborted.
	/// </summary>
	public class Schedule : Action
	{
		readonly Call call;

		public Schedule(Call call)
		{
			this.call = call;
		}

		protected override float Step(float dt, float udt)
		{
			call.Tick(dt, udt);
			return -1;
		}
	}
}
