/*
 * Gives a target a springy pop with LeanTween. Normally it multiplies the scale and/or the local z
 * by impactSize at once and tweens back to the recorded start values. With reverse it tweens out
 * to the multiplied values and, on completion, snaps back to the recorded start. Play is ignored
 * while isPlaying is set, and Kill cancels the tween and restores the recorded scale and z.
 */
using UnityEngine;
using UnityHelpers;

namespace Galnovia.AnimEngine
{
	class UIImpactAnim : UIAnimation
	{
		[SerializeField]
		private float impactSize = 3;
		[SerializeField]
		private float animTime = 0.2f;
		[SerializeField]
		private bool animPosition = false;
		[SerializeField]
		private bool animScale = true;
		[SerializeField]
		private bool reverse = false;

		/// <summary>
		/// Holds the last tween started. When both animScale and animPosition are on, this ends up
		/// as the position tween, so only that tween gets the spring ease and the completion
		/// handler.
		/// </summary>
		protected LTDescr tween;
		private Vector3 scaleBeforeTween;
		private float positionZBeforeTween;

		public override void Play()
		{
			if (!isPlaying)
			{
				base.Play();
				// The start values are captured before any change so that Kill and the reverse
				// completion can restore them.
				scaleBeforeTween = animationTarget.transform.localScale;
				positionZBeforeTween = animationTarget.transform.localPosition.z;

				if (!reverse)
				{
					if (animScale)
					{
						// For example, scale (1,1,1) with impactSize 3 jumps to (3,3,3), then
						// springs back to (1,1,1) over animTime.
						animationTarget.transform.localScale = new Vector3(
							animationTarget.transform.localScale.x * impactSize,
							animationTarget.transform.localScale.y * impactSize,
							animationTarget.transform.localScale.z * impactSize);

						tween = LeanTween.scale(animationTarget, scaleBeforeTween, animTime);
					}

					if (animPosition)
					{
						// Only z is multiplied, so a target at z 0 does not move.
						animationTarget.transform.localPosition = new Vector3(
							animationTarget.transform.localPosition.x,
							animationTarget.transform.localPosition.y,
							animationTarget.transform.localPosition.z * impactSize);

						tween = LeanTween.moveLocalZ(animationTarget, positionZBeforeTween, animTime);
					}
				}
				else
				{
					if (animScale)
					{
						Vector3 endScale = new Vector3(
							animationTarget.transform.localScale.x * impactSize,
							animationTarget.transform.localScale.y * impactSize,
							animationTarget.transform.localScale.z * impactSize);

						tween = LeanTween.scale(animationTarget, endScale, animTime);
					}

					if (animPosition)
					{
						Vector3 endPos= new Vector3(
							animationTarget.transform.localPosition.x,
							animationTarget.transform.localPosition.y,
							animationTarget.transform.localPosition.z * impactSize);

						tween = LeanTween.moveLocalZ(animationTarget, endPos.z, animTime);
					}
				}


				tween.tweenType= LeanTweenType.easeSpring;
				if (!reverse)
				{
					tween.onComplete = ()=> OnAnimFinished();
				}
				else
				{
					// Reverse mode ends by restoring both z and scale to their start values,
					// whichever of them was animated.
					tween.onComplete = () =>
					{
						animationTarget.transform.localPosition = new Vector3(
							animationTarget.transform.localPosition.x,
							animationTarget.transform.localPosition.y,
							positionZBeforeTween);

						animationTarget.transform.localScale = scaleBeforeTween;
						OnAnimFinished();
					};
				}
			}
		}

		public override void Kill()
		{
			base.Kill();
			// If Kill is called before any Play, tween is still null and the method returns here.
			if (tween == null)
				return;
			tween.cancel();
			animationTarget.transform.localScale = scaleBeforeTween;
			animationTarget.transform.localPosition = new Vector3(
							animationTarget.transform.localPosition.x,
							animationTarget.transform.localPosition.y,
							positionZBeforeTween);
		}

		public override void Pause()
		{
			base.Pause();
			tween.pause();
		}

		public override void Resume()
		{
			base.Resume();
			tween.resume();
		}

		/// <summary>
		/// This overload leaves animPosition, animScale and reverse at their current values.
		/// </summary>
		public void SetAnimationParams(float impactSize = 3f, float animTime = 0.2f, GameObject animationTarget = null, float delay = 0, int numLoops = 0, bool playOnEnable = false)
		{
			base.SetAnimationParams( animationTarget, delay, numLoops, playOnEnable );
			this.impactSize = impactSize;
			this.animTime = animTime;
		}

		public void SetAnimationParams(float impactSize = 3f, float animTime = 0.2f,
			bool animPosition = false, bool animScale = true,
			GameObject animationTarget = null, float delay = 0, int numLoops = 0, bool playOnEnable = false,
			bool reverse = false)
		{
			base.SetAnimationParams( animationTarget, delay, numLoops, playOnEnable );
			this.impactSize = impactSize;
			this.animTime = animTime;
			this.animPosition = animPosition;
			this.animScale = animScale;
			this.reverse = reverse;
		}
	}
}
