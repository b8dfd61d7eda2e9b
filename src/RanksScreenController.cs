/*
 * Fills the rank screen each time it is enabled: the rank reached from the stored XP, the current
 * and next rank names and icons, an XP ratio, and a progress bar with a splash sprite moved to
 * match. Icons are rebuilt on every enable, and the final-rank text shown at the top rank is
 * hidden again on disable.
 */
using UnityEngine;
using UnityHelpers;
using System;

public class RanksScreenController : MonoBehaviour {

    public Transform rankIconCurrentContainerT;
    public Transform rankIconNextContainerT;
    public UIText rankLevelDescriptionText;     //description text widget reference
    public UIText rankNameCurrentText;          //rank name text widget reference
    public UIText rankNameNextText;             //next rank name text widget reference
    public UIText rankRatioText;                //rank/next level status text widget reference
    public UIText rankFinalDescriptionText;     //description text widget reference
    public UISprite splash;
    public UIProgressBar rankProgressBar;       //rank progress bar references
    private GameObject _rankCurrentGO;
    private GameObject _rankNextGO;
    /// <summary>
    /// Progress shown at the last enable; starts at 1, and the splash anchors are moved by the
    /// change from it.
    /// </summary>
    private float m_progress = 1f;

    void OnEnable()
    {
        RanksDefinition rankInfo = PersistentAssets.instance.ranks;
        float coinCount = UserPreferences.XpCount;
        // Rank index is zero-based; the level text shows it plus one, e.g. index 2 reads as level
        // 3.
        int currentRank = rankInfo.GetRank((int)coinCount);
		
		rankLevelDescriptionText.text = Localization.Get("ranksLevel") + " " + (currentRank + 1);

		float minXp = rankInfo.GetXpForRankIndex(currentRank);
        float nextXp = rankInfo.GetXpForRankIndex(currentRank + 1);

		rankNameCurrentText.text = rankInfo.GetRankName(currentRank);
		rankNameNextText.text = rankInfo.GetRankName(currentRank + 1);
		
		bool wasMaximumRank = false;
		
		// The top rank is detected when the next rank's name equals the current one; the next name
		// is then blanked and no next icon is made.
		if (rankNameNextText.text.Equals(rankNameCurrentText.text))
		{
			rankNameNextText.text = string.Empty; // maximum rank in table;
			wasMaximumRank = true;
			
			rankFinalDescriptionText.text = Localization.Get("ranksLast");
			NGUITools.SetActive(rankFinalDescriptionText.gameObject, true);
		}

		// XP and the next rank's threshold, both truncated to integers, e.g. 1500 / 2000.
		rankRatioText.text = ((int)coinCount) + " / " + ((int)nextXp);
        
        // Icons from the previous enable are destroyed before new ones are added.
        if (_rankCurrentGO != null) Destroy(_rankCurrentGO);
        if (_rankNextGO != null) Destroy(_rankNextGO);
        _rankNextGO = null;
        _rankCurrentGO = setRankIcon(rankIconCurrentContainerT, rankInfo.GetRankIconPrefab(currentRank));
        
        if(!wasMaximumRank)
        {
            _rankNextGO = setRankIcon(rankIconNextContainerT, rankInfo.GetRankIconPrefab(currentRank + 1));
        }
        
        // Fraction of the way from this rank's threshold to the next, e.g. 1500 XP between 1000
        // and 2000 gives 0.5; when the next threshold is not above the current one it is 1.
        float progress = nextXp > minXp ? (coinCount - minXp) / (nextXp - minXp) : 1f;
        rankProgressBar.value = progress;
        if (!m_progress.Equals(progress))
        {
            var maxWidth = rankProgressBar.foregroundWidget.drawingDimensions.z;
            Debug.Log("holly fuck!%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%!!!!!!!" + maxWidth);
            // Both anchors move by 192 units per whole change in progress, so the splash keeps its
            // width; going from 1 to 0.5 moves both by -96.
            splash.leftAnchor.Set(splash.leftAnchor.relative, splash.leftAnchor.absolute + 192f * (progress - m_progress));
            splash.rightAnchor.Set(splash.rightAnchor.relative, splash.rightAnchor.absolute + 192f * (progress - m_progress));
            m_progress = progress;
            splash.UpdateAnchors();
        }
    }

    /// <summary>
    /// Adds the prefab under the container, sets the icon widget to 100x100 at depth 6, and sizes
    /// the container to 30% of the sprite's local size, e.g. 200x160 gives 60x48.
    /// </summary>
    GameObject setRankIcon(Transform pContainer, GameObject pPrefab)
    {
        GameObject iconInstance = NGUITools.AddChild(pContainer.gameObject, pPrefab);
        UISprite spriteRank = iconInstance.GetComponent<UISprite>();

        (iconInstance.transform.GetComponent<UIWidget>()).SetDimensions(100, 100);
        (iconInstance.transform.GetComponent<UIWidget>()).depth = 6;
        (pContainer.GetComponent<UIWidget>()).SetDimensions((int)(spriteRank.localSize.x * 0.3f), (int)(spriteRank.localSize.y * 0.3f));

        return iconInstance;
    }

	/// <summary>
	/// The final-rank text is switched on again only when OnEnable finds the top rank.
	/// </summary>
	void OnDisable()
	{
		NGUITools.SetActive(rankFinalDescriptionText.gameObject, false);
	}
}
