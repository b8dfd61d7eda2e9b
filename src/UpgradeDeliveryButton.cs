/*
 * Shows the countdown and the instant-delivery price for a gear upgrade in transit, identified by
 * item and stateName. While enabled, LabelUpdate refreshes the labels every 0.3. When the wait is
 * over, it hides the button and schedules Safeguard, which completes the delivery itself if it is
 * still pending and overdue. GetInstantDeliveryPrice returns the last computed price or computes
 * it on demand. Nothing updates until the weapon-upgrade guide is finished.
 */
using UnityEngine;
using UnityHelpers;
using System;

public class UpgradeDeliveryButton : MonoBehaviour
{
    private const float refreshRate = 0.3f;
    public UIText deliveryPrice;
    public UIText deliveryTime;
    public UIButtonDelegate watchAdbtn;
    /// <summary>
    /// A value of -1 means not computed yet, and the same holds for instantDeliveryPrice.
    /// </summary>
    private long timeLeft = -1;
    
    private int instantDeliveryPrice = -1;
    public GearItem item;
    public string stateName;
    
    /// <summary>
    /// Must be called before the button is enabled, since LabelUpdate reads item and stateName.
    /// </summary>
    public void SetItem(GearItem item, string stateName)
    {
        this.item = item;
        this.stateName = stateName;
    }
    
    void OnEnable()
    {
        StartCoroutine("LabelUpdate");
        LabelUpdate();
        InvokeRepeating("LabelUpdate",refreshRate,refreshRate);
    }
    
    void OnDestroy()
    {
        CancelInvoke("LabelUpdate");
    }
    
    private void LabelUpdate()
    {
        if(!MenuGuideManager.instance.GuideFinish_WeapinUpgrade()){
            return;
        }
        // Negative remaining time is clamped to 0, so the label never shows a negative count.
        timeLeft = Math.Max(PersistentDataAccessors.TimeUntilUpgradeDelivery(item, stateName), 0);
        long min = timeLeft/60;
        // For example, 125 seconds left gives min 2 and sec 5, shown as "2:05".
        long sec = timeLeft%60;

        if(timeLeft <= 0 || !PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, stateName))
        {
            Delayed.Call(refreshRate, () => { Safeguard(stateName); });
            gameObject.SetActive(false);
        }
            
        instantDeliveryPrice = DailyChallengeController.ConvertAwaitingTimeToInstantDeliveryPrice(timeLeft);
            
        deliveryPrice.text = instantDeliveryPrice.ToString();

        deliveryTime.text = min + ":" + ((sec < 10) ? "0" + sec : sec.ToString());
    }
    
    public int GetInstantDeliveryPrice()
    {
        if(!MenuGuideManager.instance.GuideFinish_WeapinUpgrade()){
            // Until the guide is finished, the price is reported as 1.
            return 1;
        }
        // Reuses the price cached by LabelUpdate or by an earlier call.
        if(instantDeliveryPrice >= 0)
        {
            return instantDeliveryPrice;
        }
        
        if(item == null)
            return 0;
        
        timeLeft = Math.Max(PersistentDataAccessors.TimeUntilUpgradeDelivery(item, stateName), 0);
        return (instantDeliveryPrice = DailyChallengeController.ConvertAwaitingTimeToInstantDeliveryPrice(timeLeft));
    }
    
    private void Safeguard(string stateName)
    {
        // Acts only if the upgrade is still marked as waiting and is at least one refresh period
        // overdue (time at most -0.3).
        if (PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, stateName)
            && PersistentDataAccessors.TimeUntilUpgradeDelivery(item, stateName) <= -refreshRate)
        {
            String key = item.itemKey + "_" + stateName + "_deliveryTime_local";
            DDebug.LogWarning("Item delivery failed. Safeguard had to be used: " + item.itemKey + "_" + stateName + " Time: " + PersistentDataAccessors.TimeUntilUpgradeDelivery(item, stateName), LogTags.Upgrades);
            // Applies the upgrade first, then accepts the delivery to clear the waiting state.
            DailyChallengeController.UpgradeItem(key);
            PersistentDataAccessors.AcceptUpgradeDelivery(item, stateName);
        }
    }
}
