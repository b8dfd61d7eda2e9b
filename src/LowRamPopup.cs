/*
 * A popup warning that the device has too little RAM, faded in and out over a quarter second on
 * its UIPanel. Show returns early when base.Show returns false, and ShowDequeuedPopup replays Show
 * with the single saved argument. Hide fades out, deactivates the object and dispatches
 * POPUP_CLOSED.
 */
using UnityEngine;
using UnityHelpers;

public class LowRamPopup : AbstractPopup
{
	public GameObject okButton;
	
	public UIText message1;
	public UIText message2;
	
	private UIPanel panel;
	
	private void Awake()
	{
		// The root starts inactive while all its children are activated, so Show only has to
		// activate the root.
		gameObject.SetActive(false);
		foreach(Transform child in this.gameObject.transform)
		{
			child.gameObject.SetActive(true);
		}
		
		panel = GetComponent<UIPanel>();
		
		okButton.SafeComponent<UIButtonDelegate>().onClickHandler = OnClickExit;
	}
	
	public void Show(int ramSize)
	{
		if(!base.Show(false, ramSize)) return;
		
		gameObject.SetActive(true);
		
		message1.text = " NOT ENOUGH \n(" + ramSize + " MB) RAM MEMORY.";
		message2.text = "WE RECOMMEND AT LEAST 1024 MB OF RAM, OTHERWISE THE GAME MAY BE UNSTABLE OR CRASH.";
		
		if(panel)
		{
			// Alpha is reset to 0 before fading to 1, so every showing starts fully transparent.
			// Without a panel, the intro finishes at once.
			panel.alpha = 0f;
			
 			var fade = new FadeUIPanelTo(1, 0.25f);
			var call = new Call(delegate(){ OnIntroFinish(); });
			var seq = new Sequence(fade, call);

			seq.Start(this.gameObject);
		}
		else
		{
			OnIntroFinish();
		}
		
		Evt.Dispatch("GameAnalytics.ShortOnRAM");
	}
	
	public override void Hide()
	{
		if(panel)
		{
			panel.alpha = 1f;
			
			var fade = new FadeUIPanelTo(0, 0.25f);
			var call = new Call(delegate(){
				gameObject.SetActive(false);
				OnOutroFinish();
				Evt.Dispatch(Event.POPUP_CLOSED);
			});
			var seq = new Sequence(fade, call);
			
			seq.Start(this.gameObject);
		}
		else
		{
			gameObject.SetActive(false);
			OnOutroFinish();
			Evt.Dispatch(Event.POPUP_CLOSED);
		}
	}
	
	private void OnClickExit()
	{
		Hide();
	}
	
	protected override void ShowDequeuedPopup(object[] showParams)
	{
		if(showParams != null && showParams.Length == 1)
		{
			// The single parameter must be the RAM size in MB as a boxed int, the same value Show
			// passed to base.Show.
			this.Show((int)showParams[0]);
		}
		else
		{
			DDebug.LogError("No arguments passed to AbstractPopup.Show()");
		}
	}
	
	public struct Event
	{
		public const string POPUP_CLOSED = "LowRamPopup.POPUP_CLOSED"; 
	}
}
