/*
 * Controls a list of UIAnimation entries as one group. Play, Pause, Resume and Kill pass straight
 * to every entry, and IsPlaying is true while any entry plays. Awake also builds chains: for each
 * entry with a playAfter, it sets that animation's OnFinished to start the entry, after offset
 * seconds through a coroutine when offset is positive. Entries added later with AddAnimation are
 * stored but are not chained this way.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityHelpers;

namespace Galnovia.AnimEngine
{
	public class BasicUIAnimManager : MonoBehaviour, IAnimation, IUIAnimManager
	{
		[SerializeField]
		protected List<UIAnimationData> allAnimations;

		/// <summary>
		/// Scratch copy of the list size, refreshed at the start of every loop that uses it.
		/// </summary>
		int length;

		public void Awake()
		{
			length = allAnimations.Count;
			for( int i = 0; i < length; i++ )
			{
				UIAnimationData currData = allAnimations[i];

				//Making sure every callback triggers the "PlayAfter"
				if( currData.playAfter != null )
				{
					// This is an assignment, so it replaces any earlier handler; when two entries
					// name the same playAfter, only the later one in the list is started by it.
					currData.playAfter.OnFinished = () =>
					{
						if( currData.offset > 0 )
						{
							// For example, an offset of 0.5 starts the entry half a second after
							// its predecessor finishes.
							StartCoroutine( OffsetAnimation( currData.animation, currData.offset ));
						}
						else
						{
							currData.animation.Play();
						}
					};
				}
			}
		}

		/* PRIVATE */

		IEnumerator OffsetAnimation( UIAnimation anim, float offset )
		{
			yield return new WaitForSeconds( offset );
			anim.Play();
		}

		/* IAnimation methods */

		public virtual void Play()
		{
			length = allAnimations.Count;
			for( int i = 0; i < length; i++ )
			{
				// Entries that have a playAfter are also started here directly, not only through
				// their chain.
				allAnimations[i].animation.Play();
			}
		}

		public virtual void Kill()
		{
			length = allAnimations.Count;
			for( int i = 0; i < length; i++ )
			{
				allAnimations[i].animation.Kill();
			}
		}

		public virtual void Pause()
		{
			length = allAnimations.Count;
			for( int i = 0; i < length; i++ )
			{
				allAnimations[i].animation.Pause();
			}
		}

		public virtual void Resume()
		{
			length = allAnimations.Count;
			for( int i = 0; i < length; i++ )
			{
				allAnimations[i].animation.Resume();
			}
		}

		public virtual bool IsPlaying()
		{
			length = allAnimations.Count;
			for( int i = 0; i < length; i++ )
			{
				if( allAnimations[i].animation.IsPlaying())
				{
					return true;
				}
			}
			return false;
		}

		/* IUIAnimManager */

		public void AddAnimation( UIAnimation anim, UIAnimation playAfter = null, float offset = 0f)
		{
			if (anim == null)
			{
				return;
			}
			else
			{
				// Duplicates are matched by animation reference only.
				if (GetIndexOf(anim) > -1)
				{
					return;
				}
			}

			UIAnimationData d = new UIAnimationData();
			d.animation = anim;
			d.offset = offset;
			d.playAfter = playAfter;
			allAnimations.Add(d);
		}

		public void RemoveAnimation ( UIAnimation anim )
		{
			if( anim == null )
			{
				return;
			}

			int index = GetIndexOf( anim );

			if( index > -1)
			{
				allAnimations.RemoveAt( index );
			}
		}

		// private

		int GetIndexOf( UIAnimation anim )
		{
			length = allAnimations.Count;
			for( int i  = 0; i < length; i++)
			{
				if( allAnimations[i].animation == anim )
				{
					return i;
				}
			}
			return -1;
		}
	}

	[Serializable]
	public class UIAnimationData
	{
		public UIAnimation animation;
		public UIAnimation playAfter;
		public float offset;
	}
}
