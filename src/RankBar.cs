/*
 * Each time the object is enabled, fills the XP bar with progress inside the current rank and
 * shows the 1-based rank number on every label.
 */
using UnityEngine;
using UnityHelpers;

public class RankBar : MonoBehaviour {

	public UIProgressBar xpProgressBar;
	public UILabel[] rankLabels;

	public ClipToProgressBar clippedLabel;

	void OnEnable()
	{
		float xp = UserPreferences.XpCount;
		RanksDefinition rd = UnityHelpers.MonoSingleton<PersistentAssets>.instance.ranks;
		if (rd != null) {
			int itemRank = rd.GetRank ((int)xp);
			float startXp = rd.GetXpForRankIndex (itemRank);
			float endXp = rd.GetXpForRankIndex (itemRank + 1);
			// For example, ranks starting at 100 and 300 XP with 200 XP give 0.5; a range that
			// does not increase gives a full bar.
			float progress = endXp > startXp ? (xp - startXp) / (endXp - startXp) : 1f;

			xpProgressBar.value = progress;

			foreach (UILabel rankLabel in rankLabels) {
				rankLabel.text = "RANK " + (itemRank + 1);
			}

			Delayed.Call(0.05f, delegate {
				clippedLabel.Refresh();
			}, clippedLabel.gameObject);
		}
	}
}
