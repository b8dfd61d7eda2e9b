using UnityEngine;

/// <summary>
/// Fades its NGUI panel or widget in on Show and out on Hide, over duration seconds of real time;
/// a finished Hide deactivates the object.
/// </summary>
public class UISmoothShowAndHide : MonoBehaviour
{
	public float duration = 0.3f;

	private UIRect rect;
	private float targetAlpha = 1f;

	public void Show()
	{
		gameObject.SetActive(true);
		FadeTo(1f);
	}

	public void Hide()
	{
		FadeTo(0f);
	}

	private void FadeTo(float alpha)
	{
		targetAlpha = alpha;
		if (rect == null)
		{
			rect = GetComponent<UIRect>();
		}
		enabled = true;
		Step(0f);
	}

	private void Update()
	{
		Step(Time.unscaledDeltaTime);
	}

	/// <summary>One step of a fade (UIGenericInOut's too); true once the alpha is there.</summary>
	public static bool Fade(UIRect rect, float targetAlpha, float duration, float deltaTime)
	{
		if (rect != null && duration > 0f)
		{
			float alpha = Mathf.MoveTowards(rect.alpha, targetAlpha, deltaTime / duration);
			rect.alpha = alpha;
			return alpha == targetAlpha;
		}
		return true;
	}

	private void Step(float deltaTime)
	{
		if (!Fade(rect, targetAlpha, duration, deltaTime))
		{
			return;
		}

		enabled = false;
		if (targetAlpha == 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
