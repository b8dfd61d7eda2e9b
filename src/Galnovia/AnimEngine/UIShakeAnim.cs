/*
 * Shakes the target through a Shake component that SafeComponent returns on every Play, passing it
 * strength and duration. Pause and Resume switch that component's enabled flag, and Kill calls its
 * Reset, so all three rely on an earlier Play.
 */
using UnityEngine;
using UnityHelpers;

namespace Galnovia.AnimEngine
{
    class UIShakeAnim : UIAnimation
    {
        [SerializeField]
        private float duration = 0.2f;
        [SerializeField]
        private float strength = 5f;

        private Shake shake;

        public override void Play()
        {
            base.Play();
            shake = animationTarget.gameObject.SafeComponent<Shake>();
            shake.StartShake(strength, duration);
            // The end of the shake reaches OnAnimFinished, which also clears isPlaying, only if a
            // listener was already set when Play ran.
            if (OnFinished != null)
            {
                shake.OnFinished = () =>
                {
                    OnAnimFinished();
                   
                };
            }
        }

        public override void Kill()
        {
            base.Kill();
            shake.Reset();
        }

        public override void Pause()
        {
            base.Pause();
            shake.enabled = false;
        }

        public override void Resume()
        {
            base.Resume();
            shake.enabled = true;
        }
        public void SetAnimationParams(float strength = 5f, float duration = 0.2f, GameObject animationTarget = null, float delay = 0, int numLoops = 0, bool playOnEnable = false)
        {
            base.SetAnimationParams( animationTarget, delay, numLoops, playOnEnable );
            // Note the parameter order: strength comes before duration.
            this.duration = duration;
            this.strength = strength;
        }
    }
}
