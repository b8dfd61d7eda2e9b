using UnityEngine;

#if NGUI

using UnityHelpers;

public class ArmoryPopup : MonoBehaviour
{
	public GameObject buyButton;

	private UIPanel panel;
	
	private void Awake()
	{
		panel = GetComponent<UIPanel>();
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
		
		if (!UpdateView())
		{
			gameObject.SetActive(false);
			return;
		}
		
		if (panel)
		{
			panel.alpha = 0f;
			
			FadeUIPanelTo fade = new FadeUIPanelTo(1f, 0.25f);
			fade.Start(gameObject);
		}
	}
	
	public void Hide()
	{
		if (panel)
		{
			panel.alpha = 1f;

			FadeUIPanelTo fade = new FadeUIPanelTo(0f, 0.25f);
			Call cb = new Call(delegate()	{
				gameObject.SetActive(false);
			});
			
			Sequence seq = new Sequence(new FiniteTimeAction[]{fade, cb});
			seq.Start(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}

		Evt.Dispatch("closeArmoryPopup");
	}
	
	private bool UpdateView()
	{
		buyButton.SafeComponent<UIButtonDelegate>().onClickHandler = OnClickBuy;
		
		return true;
	}

	private void OnClickBuy()
	{
		Hide();
	}
}
#endif
