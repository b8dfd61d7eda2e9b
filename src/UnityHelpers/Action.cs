// Action library: the base classes; actions run on a target through ActionManager.
using UnityEngine;

namespace UnityHelpers
{
	/// <summary>
	/// An action started with Start runs over the following frames until it ends or is aborted.
	/// Start values are taken when the action first runs, so a Sequence's later actions start
	/// from where the earlier ones left the target.
	/// </summary>
	public abstract class Action
	{
		/// <summary>
		/// Called by Abort, also when the action has already ended; not called when it ends
		/// normally or when its target is destroyed.
		/// </summary>
		public Call.Delegate onAbort;
		/// <summary>
		/// A paused action keeps its progress and is not advanced.
		/// </summary>
		public bool pause;

		internal GameObject target;
		internal bool hasTarget;
		internal int run;
		internal int startFrame;
		bool begun;

		/// <summary>
		/// Runs the action from the next frame on; without a target it runs until it ends.
		/// Starting it again restarts it from the beginning.
		/// </summary>
		public void Start(GameObject target = null)
		{
			Restart(target);
			hasTarget = !ReferenceEquals(target, null);
			run++;
			startFrame = Time.frameCount;
			ActionManager.instance.Add(this);
		}

		public void Abort()
		{
			if (ActionManager.exists)
			{
				ActionManager.instance.Remove(this);
			}
			if (onAbort != null)
			{
				onAbort();
			}
		}

		internal void Restart(GameObject target)
		{
			this.target = target;
			begun = false;
		}

		/// <summary>
		/// Advances by dt (scaled) or udt (unscaled) seconds; returns -1 while running, otherwise
		/// the share of this time that was left over when the action ended.
		/// </summary>
		internal float Tick(float dt, float udt)
		{
			if (!begun)
			{
				begun = true;
				Begin();
			}
			return Step(dt, udt);
		}

		protected virtual void Begin()
		{
		}

		protected abstract float Step(float dt, float udt);
	}

	public abstract class FiniteTimeAction : Action
	{
		public float duration;

		protected FiniteTimeAction(float duration)
		{
			this.duration = duration;
		}
	}

	/// <summary>
	/// Done in the frame it runs.
	/// </summary>
	public abstract class ActionInstant : FiniteTimeAction
	{
		protected ActionInstant() : base(0)
		{
		}

		protected override float Step(float dt, float udt)
		{
			Run();
			return 1;
		}

		protected abstract void Run();
	}

	/// <summary>
	/// Runs for duration seconds of game time (Time.deltaTime, so it follows Time.timeScale), or
	/// of real time when unscaled; Update gets the time rate 0..1.
	/// </summary>
	public abstract class ActionInterval : FiniteTimeAction
	{
		public Call.Delegate onUpdate;
		internal bool unscaled;
		float elapsed;

		protected ActionInterval(float duration, bool unscaled = false) : base(duration)
		{
			this.unscaled = unscaled;
		}

		protected Transform transform
		{
			get { return target.transform; }
		}

		protected sealed override void Begin()
		{
			elapsed = 0;
			Init();
		}

		protected override float Step(float dt, float udt)
		{
			float delta = unscaled ? udt : dt;
			elapsed += delta;
			bool done = elapsed >= duration - 0.00001f;
			Update(done ? 1 : elapsed / duration);
			if (onUpdate != null)
			{
				onUpdate();
			}
			if (!done)
			{
				return -1;
			}
			return delta > 0 ? Mathf.Clamp01((elapsed - duration) / delta) : 1;
		}

		/// <summary>
		/// Takes the start values from the target.
		/// </summary>
		protected internal virtual void Init()
		{
		}

		protected internal abstract void Update(float t);
	}

	/// <summary>
	/// Runs the inner interval with its time rate reshaped by Ease.
	/// </summary>
	public abstract class ActionEase : ActionInterval
	{
		readonly ActionInterval inner;

		protected ActionEase(ActionInterval inner) : base(inner.duration, inner.unscaled)
		{
			this.inner = inner;
		}

		protected internal override void Init()
		{
			inner.target = target;
			inner.Init();
		}

		protected internal override void Update(float t)
		{
			inner.Update(Ease(t));
			if (inner.onUpdate != null)
			{
				inner.onUpdate();
			}
		}

		protected abstract float Ease(float t);
	}
}
