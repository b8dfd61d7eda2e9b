/*
 * Fades the target UISprite's alpha from 1 to 0 in a coroutine, then reports the end through
 * OnAnimFinished. Play is ignored while isPlaying is set, and it records the sprite's colour,
 * which Kill and ResetColor restore.
 */
using System.Collections;
using UnityEngine;

namespace Galnovia.AnimEngine
{
	class UISpriteFade : UIAnimation
	{
		[SerializeField]
		private float animTime = 0.2f;

		protected Color colorBefore;
		protected UISprite sprite;

		public override void Play()
		{
			if (!isPlaying)
			{
				base.Play();
				sprite = animationTarget.GetComponent<UISprite>();
				colorBefore = sprite.color;
				// A coroutine cannot start on an inactive GameObject, so this object is activated
				// first.
				gameObject.SetActive(true);
				StartCoroutine("ChangeAlphaCor");
			}
		}

		IEnumerator ChangeAlphaCor()
		{
			// Alpha drops once per frame by the share of animTime that passed, so the fade takes
			// about animTime in total whatever the frame rate.
			float alfa = 1;
			while(alfa >=0)
			{
				sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b, alfa);
				yield return null;
				// For example, with animTime 0.2 at 60 fps, each frame takes off about 0.083, so
				// the fade lasts about 12 frames.
				alfa-=Time.deltaTime/animTime;
			}
			// The loop exits once alfa is below zero, so alpha is set to exactly 0 here.
			sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b, 0);
			OnAnimFinished();
		}

		public void ResetColor()
		{
			sprite.color = colorBefore;
		}

		public override void Kill()
		{
			base.Kill();
			StopCoroutine("ChangeAlphaCor");
			sprite.color = colorBefore;
		}



		public void SetAnimationParams( float animTime = 0.2f, GameObject animationTarget = null, float delay = 0, int numLoops = 0, bool playOnEnable = false)
		{
			base.SetAnimationParams( animationTarget, delay, numLoops, playOnEnable );
			this.animTime = animTime;
		}
	}
}
