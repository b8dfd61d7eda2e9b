/*
 * When first shown, it dispatches TopControl.SHOW_BOTTOM with two false arguments. OnEnable, which
 * runs on each activation and before Start on the first, calls ProcessAnalyticsDecisionPoints.
 * That method and SetGameConfig have empty bodies.
 */
using UnityEngine;

public class MainScreen : MonoBehaviour
{
	void Start()
	{
		SetGameConfig();

		Evt<bool, bool>.Dispatch(TopControl.SHOW_BOTTOM, false, false);
	}

	public void OnEnable()
	{
		ProcessAnalyticsDecisionPoints();
	}

	void SetGameConfig()
	{
	}

	void ProcessAnalyticsDecisionPoints()
	{
	}

	private void TryToShowInterstitialAd()
	{
		// Shows an interstitial advert through the AdvertPopup singleton, under the key
		// "mainScreenAdDP".
		AbstractSingletonPopup<AdvertPopup>.instance.Show(
			Adverts.Type.interstitial,
			"mainScreenAdDP",
			null,
			null,
			true
		);
	}
}
