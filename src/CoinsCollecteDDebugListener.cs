/*
 * Shows, every frame, the coin total split into remaining, enemy and hostage coins; with 10
 * collected, 3 from enemies and 2 from hostages it reads "S:5  E:3  H:2".
 */
using UnityEngine;

public class CoinsCollecteDDebugListener : MonoBehaviour
{
	UIText text;

	void Start ()
	{
		text = GetComponent<UIText>();
	}

	void Update ()
	{
		if(text && ScoreManager.Instance)
		{
			int hs = ScoreManager.Instance.CoinsCollectedHostages;
			int es = ScoreManager.Instance.CoinsCollectedEnemies;
			int ss = ScoreManager.Instance.CoinsCollected;
			int leftOver = ss - es - hs;
			text.text = "S:" + (leftOver).ToString() + "  E:" + (es).ToString() + "  H:" + (hs).ToString();
		}
	}
}
