using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades a view in whenever it is enabled and out on Hide, over duration seconds of real time.
/// OnFadeInFinish is called once the fade-in has ended, at once if it already has.
/// </summary>
public class UIGenericInOut : MonoBehaviour
{
	public float duration = 0.25f;

	private System.Action<UIGenericInOut> onFadeInFinish;
	private UIRect rect;
	private float targetAlpha;
	private bool fading;

	public System.Action<UIGenericInOut> OnFadeInFinish
	{
		get { return onFadeInFinish; }
		set
		{
			onFadeInFinish = value;
			if (!fading && targetAlpha == 1f && value != null)
			{
				value(this);
			}
		}
	}

	private void OnEnable()
	{
		rect = GetComponent<UIRect>();
		if (rect != null)
		{
			rect.alpha = 0f;
		}
		FadeTo(1f);
	}

	/// <summary>
	/// Fades the view out and deactivates it. appearingViews are the views being shown in its place.
	/// </summary>
	public void Hide(List<GameObject> appearingViews)
	{
		FadeTo(0f);
	}

	private void FadeTo(float alpha)
	{
		targetAlpha = alpha;
		fading = true;
		Step(0f);
	}

	private void Update()
	{
		if (fading)
		{
			Step(Time.unscaledDeltaTime);
		}
	}

	private void Step(float deltaTime)
	{
		if (!UISmoothShowAndHide.Fade(rect, targetAlpha, duration, deltaTime))
		{
			return;
		}

		fading = false;
		if (targetAlpha == 0f)
		{
			gameObject.SetActive(false);
		}
		else if (onFadeInFinish != null)
		{
			onFadeInFinish(this);
		}
	}
}
