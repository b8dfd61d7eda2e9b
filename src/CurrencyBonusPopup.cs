/*
 * Runs a bonus popup that credits a currency reward when confirmed. Show, called directly or
 * through ShowDequeuedPopup with the same four values, stores the amount and currency kind, fills
 * the texts, activates every child and plays the attached sound. The confirm button's click
 * handler, set once in Init, adds the stored amount to soft or hard currency, dispatches an
 * analytics event, hides the popup and then calls onBonusCollected.
 */
using UnityEngine;
using UnityHelpers;

public class CurrencyBonusPopup : AbstractSingletonPopup<CurrencyBonusPopup>
{
	public System.Action onBonusCollected;
	
	public GameObject confirmButtonGO;
	public UIText headerText;
	public UIText descriptionText;
	public UIText currencyAmountText;
	public GameObject hardCurrencyIcon;
	public GameObject softCurrencyIcon;

	private int _currencyAmount;
	private bool _isCurrencySoft;
	
	//////////////////////////////////////////////////////////////////////////
	/// Init
	//////////////////////////////////////////////////////////////////////////
	public override void Init()
	{
		base.Init();
	
		// The handler reads _currencyAmount and _isCurrencySoft as the most recent Show left them,
		// so the reward credited is the one last displayed.
		confirmButtonGO.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
		{
			if(_isCurrencySoft)
			{
				UserPreferences.SoftCurrency += _currencyAmount;
			}
			else
			{
				UserPreferences.HardCurrency += _currencyAmount;
			}

			Evt<bool, int>.Dispatch("GameAnalytics.CurrencyBonusCollected", _isCurrencySoft, _currencyAmount);

			Hide();

			if(onBonusCollected != null)
			{
				onBonusCollected();
			}
		};
	}

	//////////////////////////////////////////////////////////////////////////
	/// Show Hide
	//////////////////////////////////////////////////////////////////////////
	public virtual void Show(int currencyAmount, bool isCurrencySoft, string header, string message)
	{	
		if(!base.Show(true, currencyAmount, isCurrencySoft, header, message))
		{
			return;
		}
		
		// Unity's overloaded equality makes this true once the component has been destroyed, so
		// nothing below touches a dead object.
		if(this == null)
		{
			return;
		}

		if(string.IsNullOrEmpty(header))
		{
			header = "BONUS";
		}

		if(string.IsNullOrEmpty(message))
		{
			message = "CONGRATULATIONS!";
		}

		for(int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}

		_currencyAmount = currencyAmount;
		_isCurrencySoft = isCurrencySoft;

		GetComponent<AudioSource>().Play();

		headerText.text = header;
		descriptionText.text = message;
		currencyAmountText.text = currencyAmount.ToString();
		
		hardCurrencyIcon.SetActive(false);
		softCurrencyIcon.SetActive(false);

		if(isCurrencySoft)
		{
			softCurrencyIcon.SetActive(true);
		}
		else
		{
			hardCurrencyIcon.SetActive(true);
		}

		OnIntroFinish();
	}

	//////////////////////////////////////////////////////////////////////////
	/// Hide
	//////////////////////////////////////////////////////////////////////////
	public override void Hide()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}

		OnOutroFinish();
	}

	//////////////////////////////////////////////////////////////////////////
	/// ShowDequeuedPopup
	//////////////////////////////////////////////////////////////////////////
	protected override void ShowDequeuedPopup(object[] showParams)
	{
		// Only a four-entry array is shown, in the order amount, soft flag, header, message; an
		// array of any other length is dropped without showing anything.
		if(showParams != null && showParams.Length == 4)
		{
			Show((int)showParams[0], (bool)showParams[1], (string)showParams[2], (string)showParams[3]);
		}
	}
}
