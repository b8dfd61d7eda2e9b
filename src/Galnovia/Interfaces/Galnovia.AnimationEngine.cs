/*
 * Animation interfaces: ICoroutable exposes coroutine start and stop, IAnimation the play, pause,
 * resume, kill and status calls, and IUIAnimManager queues animations after others with an offset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Galnovia.Interfaces
{
    public interface ICoroutable
    {
        Coroutine StartCoroutine(System.Collections.IEnumerator routine);
        void StopCoroutine(System.Collections.IEnumerator routine);
    }
}

namespace Galnovia.AnimEngine
{
	public interface IAnimation
	{
		void Play();
		void Kill();
		void Pause();
		void Resume();
		bool IsPlaying();
	}

	public interface IUIAnimManager : IAnimation
	{
		void AddAnimation(UIAnimation anim, UIAnimation playAfter, float offset);
		void RemoveAnimation(UIAnimation anim);
	}
}
