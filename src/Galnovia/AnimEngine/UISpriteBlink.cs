/*
 * Tweens the sprite's colour from fromColor to the colour it had at setup, using a TweenColor
 * component, and reports the end through OnAnimFinished, which then destroys that component. It
 * can also play when an OnClick message arrives and playOnClick is set.
 */
using UnityEngine;
using UnityHelpers;

namespace Galnovia.AnimEngine
{
    [RequireComponent(typeof(UISprite))]
    class UISpriteBlink : UIAnimation
    {
        [SerializeField]
        private Color fromColor = Color.white;
        [SerializeField]
        private AnimationCurve animCurve;
        [SerializeField]
        private float blinkDuration = 0.3f;
        [SerializeField]
        private bool playOnClick = false;

        private TweenColor tween;
        private void OnClick()
        {
            if (playOnClick)
                Play();
        }

        public override void Play()
        {
            base.Play();
            // The tween is set up only once per instance. The target colour is the sprite colour
            // at that first play. The finish handler is wired on every play, since Kill clears it.
            if (tween == null)
            {
                // After OnAnimFinished destroys the component, Unity's overloaded == reports the
                // field as null, so the next Play sets up a new one and reads the sprite colour
                // again.
                tween = animationTarget.SafeComponent<TweenColor>();
                tween.duration = blinkDuration;
                tween.from = fromColor;
                tween.to = animationTarget.GetComponent<UISprite>().color;
                // Any Animator on the target is switched off here and is not re-enabled by this
                // class.
                Animator anim = animationTarget.GetComponent<Animator>();
                if (anim)
                    anim.enabled = false;

                if (animCurve != null)
                    tween.animationCurve = animCurve;
            }
            tween.onFinished.Clear();
            tween.SetOnFinished(new EventDelegate.Callback(OnAnimFinished));
            // A zero or negative delay leaves the tween's own delay as it was.
            if (delay > 0)
                tween.delay = delay;

            tween.PlayForward();
        }

        protected override void OnAnimFinished()
        {
            base.OnAnimFinished();
            Destroy(tween);
        }

        public override void Pause()
        {
            base.Pause();
        }

        public override void Resume()
        {
            base.Resume();
        }

        public override void Kill()
        {
            base.Kill();
            if (tween != null)
            {
                // Clearing the handlers first keeps a killed blink from reporting OnAnimFinished.
                tween.onFinished.Clear();
                tween.ResetToBeginning();
            }
        }
    }
}
