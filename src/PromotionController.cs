/*
 * Runs the top-bar promotion banner. On enable it shows the first current IAP promo with a
 * countdown. Failing that, it shows a free-eagles banner when a rewarded ad is ready, or else a
 * generic packs banner that rechecks ad availability every five seconds. Clicking the banner calls
 * whichever action the last SetBanner stored; the ad path grants hard currency and then chooses a
 * banner again. The static Instance points to this controller from Awake until it is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityHelpers;
using Action = System.Action;

public class PromotionController : MonoBehaviour
{
	public const float EAGLES_FOR_ADVERT = 5f;

	public static PromotionController Instance;

	[SerializeField]
	private ConfirmMonit InfoPopup;

	[SerializeField]
	private Action onClick;

	[SerializeField]
	private UILabelExt promotionName;

	[SerializeField]
	private UILabelExt promotionTimeLeft;

	[SerializeField]
	private UISprite baner;

	[SerializeField]
	private PromoTimer promoTimer;

	[SerializeField]
	private string freeEaglesBaner;

	[SerializeField]
	private string genericPackBaner;

	private Coroutine _advertsCoroutine;

	private PeriodicalPromotions.IAPPromoData _promoData;

	private void Awake()
	{
		Instance = this;
	}
/// <summary>
/// Registers for promo clears so that a promo ended elsewhere swaps the banner at once.
/// </summary>
public void OnEnable()
{
	var evt = new EvtDelegate<string>(OnIAPPromoCleared);
	EvtBase<EvtDelegate<string>>.Register("PeriodicalPromotions.IAP_PROMO_CLEARED", evt);
	var currIAPPromos = PeriodicalPromotions.GetCurrIAPPromos();
	if (currIAPPromos.Count > 0)
	{
		SetIAPPromo(currIAPPromos[0]);
	}
	else
	{
		SetFreeEaglesOrGenericBanner();
	}
}

public void OnDisable()
{
	promoTimer.KillTimer();
	KillAdvertsCoroutine();
	var evt = new EvtDelegate<string>(OnIAPPromoCleared);
	EvtBase<EvtDelegate<string>>.Unregister("PeriodicalPromotions.IAP_PROMO_CLEARED", evt);
}

private void OnIAPPromoCleared(string promoProductID)
{
	// Ignores clears after the object is destroyed, when no promo was ever shown, and for other
	// products.
	if (this == null || _promoData == null)
	{
		return;
	}
	if (_promoData.promoProductInfo.productID == promoProductID)
	{
		promoTimer.KillTimer();
		SetFreeEaglesOrGenericBanner();
	}
}


	public void OnDestroy()
	{
		Instance = null;
	}

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick();
		}
	}

	public void SetIAPPromo(PeriodicalPromotions.IAPPromoData data)
	{
		promoTimer.KillTimer();
		// A promo without a top-bar banner image is skipped in favor of the fallback.
		if (string.IsNullOrEmpty(data.promoProductInfo.topBarBanner))
		{
			SetFreeEaglesOrGenericBanner();
			return;
		}
		_promoData = data;
		KillAdvertsCoroutine();
		SetBanner(data.promoProductInfo.name, data.promoProductInfo.topBarBanner, Color.yellow, Color.white, ShowPromoProduct);
		// When the countdown finishes, the promo is cleared and the banner falls back.
		promoTimer.SetTimer(data.startTime, data.durationSecs, promotionTimeLeft, PromoTimer.DisplayMode.digital, delegate
		{
			PeriodicalPromotions.ClearIAPPromo(_promoData.promoProductInfo);
			SetFreeEaglesOrGenericBanner();
		});
	}

	private void SetFreeEaglesOrGenericBanner()
	{
		// Stops any pending recheck first so that only one coroutine loops at a time.
		KillAdvertsCoroutine();
		if (MonoSingleton<Adverts>.instance != null && MonoSingleton<Adverts>.instance.IsRewardedAvailable())
		{
			SetFreeEagles();
			return;
		}
		SetGenericBaner();
		// Loops through CheckForAdvertsAvailability, which calls back here after five seconds,
		// until an ad is ready, a promo is set or the object is disabled.
		_advertsCoroutine = StartCoroutine(CheckForAdvertsAvailability());
	}

	private void SetFreeEagles()
	{
		SetBanner(Localization.Get("eagles"), freeEaglesBaner, Color.black, Color.white, ShowAdvertToGetEagles);
		promotionTimeLeft.text = Localization.Get("topBarForFree");
	}

	private void SetGenericBaner()
	{
		SetBanner(Localization.Get("topBarPromotionGenericHeader"), genericPackBaner, Color.white, Color.white, ShowPacks);
		promotionTimeLeft.text = Localization.Get("topBarPromotionGenericDescription");
	}

	private void SetBanner(string promotionName, string banerSpriteName, Color nameColor, Color timerColor, Action onClick)
	{
		this.promotionName.text = promotionName;
		this.promotionName.color = nameColor;
		promotionTimeLeft.color = timerColor;
		baner.spriteName = banerSpriteName;
		this.onClick = onClick;
	}

	private IEnumerator CheckForAdvertsAvailability()
	{
		yield return new WaitForSeconds(5f);
		SetFreeEaglesOrGenericBanner();
	}

	private void KillAdvertsCoroutine()
	{
		if (_advertsCoroutine != null)
		{
			StopCoroutine(_advertsCoroutine);
		}
		_advertsCoroutine = null;
	}

	private void ShowPacks()
	{
		UIMap.Show("packs");
	}

	private void ShowPromoProduct()
	{
		ShowPacks();
	}

	private void ShowAdvertToGetEagles()
	{
		if (MonoSingleton<Adverts>.instance != null && MonoSingleton<Adverts>.instance.IsRewardedAvailable())
		{
			MonoSingleton<Adverts>.instance.ShowRewarded(delegate(bool rewardGained)
			{
				if (rewardGained)
				{
					// A completed rewarded video adds EAGLES_FOR_ADVERT, which is 5, to hard
					// currency.
					UserPreferences.HardCurrency += EAGLES_FOR_ADVERT;
					OnRewardGranted();
				}
				else
				{
					OnFailToReward();
				}
				// Whatever the outcome, the banner is chosen again, so it returns to free eagles
				// if another ad is ready.
				SetFreeEaglesOrGenericBanner();
			}, delegate
			{
				OnRewardedAddsNotAvailable();
				SetFreeEaglesOrGenericBanner();
			}, string.Empty);
		}
		else
		{
			OnRewardedAddsNotAvailable();
			SetFreeEaglesOrGenericBanner();
		}
	}

	private void OnRewardGranted()
	{
		InfoPopup.Show(Localization.Get("VideoAdPopupHeader"), string.Format(Localization.Get("VideoAdPopupRewardEagles"), 5f));
	}

	private void OnRewardedAddsNotAvailable()
	{
		InfoPopup.Show(Localization.Get("VideoAdPopupHeader"), Localization.Get("VideoAdPopupNoAd"));
		// Sets the generic banner right away; the caller then re-runs the full banner choice.
		SetGenericBaner();
	}

	private void OnFailToReward()
	{
		InfoPopup.Show(Localization.Get("VideoAdPopupHeader"), Localization.Get("VideoAdPopupNoReward"));
		SetGenericBaner();
	}
}
