/*
 * Shows at most one popup label at a time, chosen from the configured links. Start registers one
 * closure per link that queues that link when its event fires. Events that fire while a message is
 * showing are dropped. Update picks the queued link with the highest priority, clears the queue,
 * aborts any earlier animations and plays a fade-and-scale-in, a hold and a fade-out. A parallel
 * timeout clears IsShowing once appear plus hold have passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class BadassMessages:MonoBehaviour
{
    [System.Serializable]
	public class MessageLink
	{
		public string eventName = string.Empty;
		public int priority;
		public UILabel sprite;
		public float animationScale = 1;
		public float showAdditionalTime = 0;
	}
	
	private bool IsShowing;
	
	private Dictionary<MessageLink, EvtDelegate> delegates = new Dictionary<MessageLink, EvtDelegate>();
	
	private System.Collections.Generic.List<MessageLink> queue = new List<MessageLink>();
	[SerializeField]
	public MessageLink[] events;
	private List<Action> currentActions = new List<Action>(2);

	void Start()
	{
		foreach(MessageLink link  in events)
		{
			// Copied into a local so that each closure queues its own link.
			MessageLink _link = link;
			EvtDelegate evtCallback = delegate 
			{
				Queue(_link);
			};
			// The exact delegate instance is kept so that OnDestroy can unregister the same one.
			delegates.Add(link, evtCallback);
			EvtBase<EvtDelegate>.Register(link.eventName, evtCallback);
		}
	}
	
	void OnDestroy()
	{
		foreach(MessageLink link  in events)
		{
			if(delegates.ContainsKey(link))
			{
				EvtBase<EvtDelegate>.Unregister(link.eventName, delegates[link]);
			}
		}
		
		delegates = null;
	}
	
	private void Queue(MessageLink link)
	{
		// Nothing is buffered during a show, so an event arriving mid-message is lost.
		if(IsShowing)
		{
			return;
		}
		
		queue.Add(link);
	}
	
	void Update()
	{
		if(IsShowing)
		{
			return;
		}
		
		MessageLink priorityLink = null;
		
		if(queue.Count > 0)
		{
			foreach(MessageLink link in queue)
			{
				// Strict > means the earliest-queued link wins a tie in priority.
				if(priorityLink == null || link.priority > priorityLink.priority)
				{
					priorityLink = link;
				}
			}
		}
		
		if(priorityLink != null)
		{
			queue.Clear();
		    
			foreach(Action action in currentActions)
			{
				action.Abort();
			}
			currentActions.Clear();
			
			IsShowing = true;
			
			// For example, animationScale 2 and showAdditionalTime 0.5 give appear 0.1 s, show
			// 0.175 + 0.5 = 0.675 s and hide 0.075 s.
			float appearDuration = 0.2f / priorityLink.animationScale;
			float showDuration = 0.35f / priorityLink.animationScale + priorityLink.showAdditionalTime;
			float hideDuration = 0.15f / priorityLink.animationScale;
			
			UILabel sprite = priorityLink.sprite;
		    // This ends after appear + show, before the fade-out finishes, so the next message can
		    // start and abort the running fade.
		    Sequence timeout = new Sequence
			(
				new DelayTime(appearDuration + showDuration),
				new Call
				(
					delegate
					{
						IsShowing = false;
					}
				)
			);
			timeout.Start(sprite.gameObject);
			
			
			sprite.alpha = 0;
			sprite.gameObject.SetActive(true);
			// The scale is captured before it is zeroed, so that the scale animation and the abort
			// handler can return to it.
			Vector3 originalSpriteScale = sprite.transform.localScale;
			sprite.transform.localScale = Vector3.zero;
			
			FadeUIWidgetTo fadeInAnimation = new FadeUIWidgetTo(1, appearDuration);
			ScaleTo scaleAnimation = new ScaleTo(originalSpriteScale, appearDuration, true);
			EaseExponentialOut scaleAnimationEased = new EaseExponentialOut(scaleAnimation);
			Simultaneity appear = new Simultaneity
			(  
				fadeInAnimation,
				scaleAnimationEased
			);
			
			Sequence show = new Sequence
			(
				appear,
				new DelayTime(showDuration),
				new FadeUIWidgetTo(0, hideDuration),
				new Call
				(
					delegate
					{
						sprite.gameObject.SetActive(false);
					}
				)
			);
			
			// This restores the captured scale and hides the label, so that a message cut short is
			// not left shrunk or half visible.
			show.onAbort = delegate 
			{
				sprite.transform.localScale = originalSpriteScale;
				sprite.gameObject.SetActive(false);
			};
			
			show.Start(sprite.gameObject);
			
			currentActions.Add(timeout);
			currentActions.Add(show);
		}
	}
}
