/*
 * Shows a rewarded-ad button that shortens a pending weapon upgrade delivery, at most once per
 * item and state. SetItem hides the button unless ads are enabled, a delivery is waiting, and no
 * ad has been recorded under a key made from the item key, the state name and
 * WATCH_ADVERT_UPGRADE. When the reward is granted, the button hides, the key is set, and the
 * delivery either completes at once or is shifted, followed by a popup. ResetUpgrade clears the
 * same key.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class AdvertsUpgradeWweaponButton : MonoBehaviour
{
    public const string WATCH_ADVERT_UPGRADE = "watchAdvertUpgrade";
    /// <summary>
    /// This is 600 seconds, which is ten minutes.
    /// </summary>
    private const long minsInSeconds = 10 * 60;

    public UIButtonDelegate AdButton;
    public ConfirmMonit popup;

    private UpgradeDeliveryButton m_deliveryBtn;


	void Awake() {
		this.gameObject.SetActive( AndroidInfo.showAdFlag);
	}

    public void SetItem(UpgradeDeliveryButton deliveryBtn)
    {

		if( !AndroidInfo.showAdFlag)
		{
			this.gameObject.SetActive( false);
			return;
		}


        if (!PersistentDataAccessors.IsWaitingForUpgradeDelivery(deliveryBtn.item, deliveryBtn.stateName))
        {
			this.gameObject.SetActive(false);
			return;
        }
        string key = deliveryBtn.item.itemKey + "_" + deliveryBtn.stateName + WATCH_ADVERT_UPGRADE;

        if (ObscuredPrefs.GetBool(key, false))
        {
			this.gameObject.SetActive(false);
			return;
        }

		this.gameObject.SetActive(true);

        m_deliveryBtn = deliveryBtn;

		// Assigning the handler replaces any earlier one, so calling SetItem again does not stack
		// clicks.
		AdButton.onClickHandler = delegate()
		{
			// The ad is requested only when isSync is set; otherwise the no-internet popup is
			// shown.
			if (DailyChallengeController.isSync) {
				PurchaseAndroid.getInstance ().watchAd ("2", OnRewardGranted, OnFailToReward);
			} else {
				OnNoInternet (string.Empty);
			}
		};
    }

    public void ResetUpgrade(GearItem item, string stateName)
    {
        string key = item.itemKey + "_" + stateName + WATCH_ADVERT_UPGRADE;
        ObscuredPrefs.SetBool(key , false);
    }

    void OnRewardGranted(string param)
    {

        AdButton.gameObject.SetActive(false);
        SaveWatchAd();

        popup.Show(Localization.Get("VideoAdUpgradeWeaponPopupHeader"), Localization.Get("VideoAdUpgradeWeaponPopupText"));
    }

    void OnFailToReward(string param) {
        popup.Show(Localization.Get("VideoAdUpgradeWeaponPopupHeader"), Localization.Get("VideoAdUpgradeWeaponPopupFail"));
    }

    void OnNoInternet(string param) {
        popup.Show(Localization.Get("popupNoInternetHeader"), Localization.Get("popupNoInternetDsc"));
    }

    void SaveWatchAd()
    {
        string key = m_deliveryBtn.item.itemKey + "_" + m_deliveryBtn.stateName + WATCH_ADVERT_UPGRADE;
        ObscuredPrefs.SetBool(key, true);
        long timeLeft = PersistentDataAccessors.TimeUntilUpgradeDelivery(m_deliveryBtn.item, m_deliveryBtn.stateName);

        // Negative time is clamped to 0, so an overdue delivery also completes; for example, 400
        // seconds left is within 600, so the delivery is bought instantly and the key is deleted.
        if (Math.Max(timeLeft, 0) <= minsInSeconds)
        {
            PersistentDataAccessors.BuyInstantUpgradeDelivery(m_deliveryBtn.item, m_deliveryBtn.stateName);
            ObscuredPrefs.DeleteKey(key);
        }
        else
        {
            // For example, 3000 seconds left passes -600 here and keeps the key set, which hides
            // the button for this delivery.
            PersistentDataAccessors.ResetUpgradeDelivery(m_deliveryBtn.item, m_deliveryBtn.stateName, -minsInSeconds); 
        }

    }

}
