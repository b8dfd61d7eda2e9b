/*
 * Plays an AnimationClip on the target's legacy Animation component. Before each run it adds the
 * clip under its own name and sets the speed and start time for forward or backward playback. The
 * end is found by time, not by an event: a coroutine waits out the clip length, after which
 * OnAnimFinished samples the clip at time 0 to put the target back in its first-frame pose. With
 * numLoops above 0, Play instead plays the clip numLoops times in a row. Pause sets the clip speed
 * to 0 and Resume restores the signed speed.
 */
using System.Collections;
using UnityEngine;
using UnityHelpers;
using Galnovia.AnimEngine;

public class UIClipAnimation : UIAnimation
{
	[SerializeField]
	protected AnimationClip clipToPlay;
	[SerializeField]
	protected float speed;
	[SerializeField]
	protected bool playBackwards;
	[SerializeField]
	protected bool playOnClick;

	/// <summary>
	/// playOnEnable is always passed as false, and playOnClick is not set here.
	/// </summary>
	public void SetAnimationParams( AnimationClip clipToPlay, GameObject animationTarget = null , float delay = 0f, float speed = 1f, bool playBackwards = false, int numLoops = 0)
	{
		this.clipToPlay = clipToPlay;
		this.speed = speed;
		this.playBackwards = playBackwards;
		base.SetAnimationParams( animationTarget, delay, numLoops, false );
	}

	void OnClick()
	{
		if( clipToPlay != null && playOnClick)
		{
			Play();
		}
	}

	public override void Play()
	{
		if (numLoops > 0)
		{
			StartCoroutine(LoopAnimation());
		}
		else
		{
			base.Play();
			// With no clip, listeners get OnFinished at once and nothing plays.
			if (clipToPlay != null)
			{
				PrepareAniamtion();
			}
			else
			{
				if (OnFinished != null)
				{
					OnFinished();
				}
				return;
			}
				
			gameObject.SetActive(true);
			StartCoroutine( WaitTillAnimFinish( ) );
			animationTarget.GetComponent<Animation>().Play( clipToPlay.name );
		}
	}

	void PrepareAniamtion()
	{
		if (animationTarget.GetComponent<Animation>() == null)
		{
			animationTarget.SafeComponent<Animation>();
		}
		animationTarget.GetComponent<Animation>().AddClip( clipToPlay, clipToPlay.name );
		if( playBackwards)
		{
			animationTarget.GetComponent<Animation>()[ clipToPlay.name ].speed = -speed;
			// For example, speed 1 played backwards becomes speed -1 starting at the clip length,
			// so the clip runs from its last frame to its first.
			animationTarget.GetComponent<Animation>()[ clipToPlay.name ].time = clipToPlay.length;
		}
		else
		{
			animationTarget.GetComponent<Animation>()[ clipToPlay.name ].speed = speed;
			animationTarget.GetComponent<Animation>()[ clipToPlay.name ].time = 0;
		}
	}

	public override void Kill()
	{
		base.Kill();
	}

	public override void Pause()
	{
		base.Pause();
		animationTarget.GetComponent<Animation>()[ clipToPlay.name ].speed = 0;
	}

	public override void Resume()
	{
		base.Resume();
		if( playBackwards)
		{
			animationTarget.GetComponent<Animation>()[ clipToPlay.name ].speed = -speed;
		}
		else
		{
			animationTarget.GetComponent<Animation>()[ clipToPlay.name ].speed = speed;
		}

	}

	/// <summary>
	/// Asks the Animation component rather than reading the isPlaying flag.
	/// </summary>
	public override bool IsPlaying()
	{
		return  animationTarget.GetComponent<Animation>().IsPlaying( clipToPlay.name);
	}


	/* PROTECTED */

	protected override bool Validate()
	{
		if (clipToPlay == null)
		{
			DDebug.Log("clipToPlay is not assigned in the inspector, the animation of " + gameObject.ToString() + " will not be played", LogTags.Exceptions);
			return false;
		}
		return base.Validate();
	}

	protected override void OnAnimFinished()
	{
		clipToPlay.SampleAnimation(animationTarget, 0);
		base.OnAnimFinished();
	}

	/* PRIVATE */

	IEnumerator LoopAnimation()
	{
		base.Play();
		// The clip plays once per loop, numLoops times in all. The field keeps its value.
		for ( int i = 0; i < numLoops; i++)
		{
			PrepareAniamtion();
			animationTarget.GetComponent<Animation>().Play( clipToPlay.name );
			// Each loop waits the bare clip length, without dividing by speed.
			yield return new WaitForSeconds(clipToPlay.length);
		}
		OnAnimFinished();
	}

	IEnumerator WaitTillAnimFinish( )
	{
		// For example, a 2-second clip at speed 0.5 waits 2 / 0.5 + 0.1 = 4.1 seconds.
		yield return new WaitForSeconds( animationTarget.GetComponent<Animation>()[ clipToPlay.name ].length / Mathf.Abs( speed ) + 0.1f );
		OnAnimFinished();
	}
}
