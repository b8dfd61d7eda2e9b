/*
 * Base class for the UI animations. Subclasses start their tween or coroutine in Play and call
 * OnAnimFinished when it ends, which clears isPlaying and invokes OnFinished. Play first runs
 * Validate to fill in defaults. When playOnEnable is set, OnEnable plays the animation
 * automatically, after delay seconds if delay is positive.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityHelpers;
using Action = System.Action;

namespace Galnovia.AnimEngine
{
	public abstract class UIAnimation : MonoBehaviour, IAnimation
	{
		/// <summary>
		/// A single delegate slot that other code assigns, for example BasicUIAnimManager for
		/// chaining.
		/// </summary>
		public Action OnFinished; 

		protected GameObject animationTarget;
		protected bool isPlaying;

		[SerializeField]
		protected int numLoops;
		[SerializeField]
		protected float delay;
		[SerializeField]
		protected bool playOnEnable;

		/* IUIAnimable */

		public virtual void Play()
		{
			Validate();
			isPlaying = true;
		}

		public virtual void Kill()
		{
			isPlaying = false;
		}

		public virtual void Pause()
		{
			isPlaying = false;
		}

		public virtual void Resume()
		{
			isPlaying = true;
		}

		public virtual bool IsPlaying()
		{
			return isPlaying;
		}

		protected virtual void OnEnable()
		{
			if (playOnEnable)
			{
				if(delay>0)
				{
					StartCoroutine(PlayDelayed(delay));	
				}
				else
				{
					Play();
				}
			}
		}

		public virtual void SetAnimationParams(GameObject animationTarget = null, float delay = 0, int numLoops  = 0, bool playOnEnable = false)
		{
			this.animationTarget = animationTarget;
			this.delay = delay;
			this.numLoops=numLoops;
			this.playOnEnable=playOnEnable;
		}

		protected virtual IEnumerator PlayDelayed(float delay)
		{
			yield return new WaitForSeconds(delay);
			Play();
		}

		/// <summary>
		/// A null target falls back to this GameObject, and a negative delay or numLoops becomes 0,
		/// so a delay of -1 plays at once.
		/// </summary>
		protected virtual bool Validate()
		{
			if (animationTarget == null)
			{
				animationTarget = gameObject;
			}

			if (delay < 0)
			{
				delay = 0;
			}

			if (numLoops < 0)
			{
				numLoops = 0;
			}

			return true;
		}

		protected virtual void OnAnimFinished()
		{
			isPlaying = false;
			if (OnFinished!= null)
			{
				OnFinished();
			}
		}
	}
}
