using UnityEngine;
using UnityHelpers;

#if NGUI
public class AlphaIntro : MonoBehaviour
{
	public bool fadeOutEnabled;

	public float opacity = 1f;

	private Sequence seq;
	
	private void OnEnable()
	{
		FadeTo();
	}

	private void OnDisable()
	{
		if (seq != null)
		{
			seq.Abort();
			seq = null;
		}
	}
	
	private void FadeTo()
	{
		UIWidget widget = gameObject.GetComponent<UIWidget>();
		widget.alpha = 0f;
		
		FadeUIWidgetTo fade = new FadeUIWidgetTo(opacity, 0.3f);

		Call cb = new Call(delegate() {
			seq = null;
		});

		seq = new Sequence(new FiniteTimeAction[] { fade, cb });
		seq.Start(gameObject);
	}

	private void FadeOut()
	{
		FadeUIWidgetTo fade = new FadeUIWidgetTo(0f, 0.3f);

		Call cb = new Call(delegate() {
			seq = null;
			gameObject.SetActive(false);
		});
		
		seq = new Sequence(new FiniteTimeAction[] { fade, cb });
		seq.Start(gameObject);
	}

	public void Hide()
	{
		if (fadeOutEnabled)
		{
			FadeOut();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
#endif
