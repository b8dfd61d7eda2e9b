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
				// The object is activated before the coroutine starts, because coroutines cannot
				// run on an inactive object.
				gameObject.SetActive(true);
				StartCoroutine("ChangeAlphaCor");
			}
		}

		IEnumerator ChangeAlphaCor()
		{
			// About 100 steps of 0.01 alpha each, every step waiting animTime/100. With 0.2 s that
			// is about 0.2 s in total, limited by the frame rate.
			float alfa = 1;
			// The coroutine never calls OnAnimFinished, so isPlaying stays true after the fade and
			// later Play calls do nothing.
			while(alfa >=0)
			{
				sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b, alfa);
				yield return new WaitForSeconds(animTime/100);
				alfa-=0.01f;
			}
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
