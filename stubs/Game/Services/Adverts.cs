// Stand-in for the game's ad service (Adverts): there is no ad network here, so no ad is ever available and none is watched.
using UnityHelpers;

public class Adverts : MonoSingleton<Adverts>
{
	public enum Type
	{
		interstitial,
		rewarded
	}

	public bool IsRewardedAvailable()
	{
		return false;
	}

	public bool IsInterstitialAvailable()
	{
		return false;
	}

	/// <summary>
	/// Answers that the ad was not watched to the end, so no reward is gained.
	/// </summary>
	public void ShowRewarded(System.Action<bool> onResult, System.Action onFailed, string decisionPoint)
	{
		DDebug.Log("No rewarded ad to show (" + decisionPoint + ")", LogTags.Sys);
		if (onResult != null)
		{
			onResult(false);
		}
	}

	/// <summary>
	/// Answers that the ad could not be shown.
	/// </summary>
	public void ShowInterstitial(System.Action onFinished, System.Action onFailed, string decisionPoint)
	{
		DDebug.Log("No interstitial ad to show (" + decisionPoint + ")", LogTags.Sys);
		if (onFailed != null)
		{
			onFailed();
		}
	}
}
