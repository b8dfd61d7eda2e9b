/*
 * Shows the daily reward popup once DailyChallengeController reports it is synced, and polls every
 * REFRESH_TIME seconds until then. TryDisplayingDailyBonus stops any tracked poll before it
 * starts, so only one polling coroutine is tracked at a time. Each poll that still finds no sync
 * starts the next one and stores its handle in the same field.
 */
using System.Collections;
using UnityEngine;

public class DisplayDailyReward : MonoBehaviour
{
    public const float REFRESH_TIME = 3f;

    Coroutine _tryingToDisplayDailyBonusCoroutine;

    void Start()
    {
    }

    public void OnApplicationPause(bool pause)
    {
    }
    
    void TryDisplayingDailyBonus()
    {
        if (_tryingToDisplayDailyBonusCoroutine != null)
        {
            StopCoroutine(_tryingToDisplayDailyBonusCoroutine);
        }
        _tryingToDisplayDailyBonusCoroutine = null;
        if (DailyChallengeController.isSync)
        {
            DailyRewardController.ShowDailyRewardPopupIfNeeded();
        }
        else
        {
            _tryingToDisplayDailyBonusCoroutine = StartCoroutine(KeepTryingToDisplayDailyBonus());
        }
    }

    IEnumerator KeepTryingToDisplayDailyBonus()
    {
        yield return new WaitForSeconds(REFRESH_TIME);
        
        if (DailyChallengeController.isSync)
        {
            DailyRewardController.ShowDailyRewardPopupIfNeeded();
        }
        else
        {
            _tryingToDisplayDailyBonusCoroutine = StartCoroutine(KeepTryingToDisplayDailyBonus());
        }
    }
}
