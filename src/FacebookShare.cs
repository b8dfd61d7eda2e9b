/*
 * Offers a share button once a day. OnEnable shows the button only when more than a day has passed
 * since the stored share time. If DailyChallengeController reports sync, a click adds 5 hard
 * currency, opens the share URL, hides the button and saves the time in ObscuredPrefs. Otherwise
 * it shows a no-internet popup.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FacebookShare : MonoBehaviour
{
	// Constants
	const string facebookUrl = "https://www.facebook.com/dialog/share?app_id=YOUR_FACEBOOK_APP_ID&display=popup&href=https://m.facebook.com/appcenter/major_gun&redirect_uri=https://www.facebook.com";
	const string shareKey = "facebookShareLastTime";
	const int dayInSeconds = 86400;

	// Fields
	public UIButtonDelegate shareButton;
	public ConfirmMonit popup;

	// Methods
	void Awake()
	{
		this.shareButton.onClickHandler = delegate  
		{
			if(DailyChallengeController.isSync)
			{
				UserPreferences.HardCurrency += 5f;
				Application.OpenURL(facebookUrl);
				shareButton.gameObject.SetActive(false);
				this.SaveShareTime();
			}
			else
			{
				popup.SetTitle(Localization.Get("popupNoInternetHeader"));
				popup.SetMessage(Localization.Get("popupNoInternetDsc"));
				popup.Show();
			}
		};
	}

	void OnEnable()
	{
		if(this.CheckShare())
		{
			shareButton.gameObject.SetActive(true);
		}
		else
		{
			shareButton.gameObject.SetActive(false);
		}
	}

	void SaveShareTime()
	{
		if(DailyChallengeController.isSync)
		{
			ObscuredPrefs.SetLong(shareKey, DailyChallengeController.serverTime);
		}
		else
		{
			ObscuredPrefs.SetLong(shareKey, DailyChallengeController.localTime);
		}
	}
	
	bool CheckShare()
	{
		// A missing key reads as 0. For example, a saved 1000 and a server time of 87401 give
		// 86401 > 86400, so the button shows; a gap of exactly 86400 does not.
		if (DailyChallengeController.serverTime -  ObscuredPrefs.GetLong(shareKey, 0) > dayInSeconds)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
