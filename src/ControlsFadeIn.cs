/*
 * Fades a UIWidget from transparent to opaque. The fade starts at once when the tutorial has been
 * passed, and otherwise on the first click, received through the named event or the button
 * delegate.
 */
using UnityEngine;
using System.Collections;

public class ControlsFadeIn : MonoBehaviour 
{
	/// <summary>
	/// This is the alpha step per frame, so going from 0 takes 34 frames (34 × 0.03 = 1.02).
	/// </summary>
	const float fadeSpeed = 0.03f;

	//mention the event to receive the event for
	public string EventName = string.Empty;
	public UIButtonDelegate onClickDelegate;
	
	UIWidget widget;
	bool shown = false;
	bool fadeStarted = false;

	void Awake()
	{
		Init ();
	}
	void Init()
	{
		if(EventName != string.Empty)
		{
			EvtBase<EvtDelegate>.Register(EventName, new EvtDelegate(OnClick));
		}

		if(onClickDelegate)
		{
			onClickDelegate.onClickHandler = OnClick;
		}
		widget = GetComponent<UIWidget>();
		widget.alpha = 0;

		if(TutorialManager.TutorialPassed() )
		{
			StartCoroutine(FadeIn());
		}
	}

	public void OnEnable()
	{
		// Unity stops coroutines when the object is disabled, so an interrupted fade restarts here
		// because fadeStarted is still true.
		if(fadeStarted)
		{
			StartCoroutine(FadeIn());
		}
	}
	void OnClick()
	{
		bool passedTutorial = TutorialManager.TutorialPassed();
		
		// During the tutorial, only the first click starts the fade.
		if(!passedTutorial && !shown)
		{
			StartCoroutine(FadeIn());
			shown = true;
		}
	}

	IEnumerator FadeIn()
	{
		fadeStarted = true;
		while(widget.alpha < 1)
		{
			widget.alpha += fadeSpeed;
			yield return new WaitForEndOfFrame();
		}
		// Clamps the last step's overshoot to exactly 1.
		widget.alpha = 1;
		fadeStarted = false;
	}
}
