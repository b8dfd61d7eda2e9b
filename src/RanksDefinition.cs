/*
 * Asset listing ranks in ascending order of required value; it maps a value to a rank index, or a
 * rank index to that rank's data. Index lookups clamp past the end to the last rank and give a
 * default for a missing list or a negative index.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RanksDefinition : ScriptableObject
{
	[System.Serializable]
	public class Rank
	{
		public int valueRequired;

		public string rankName = "rank 0";

		public GameObject spritePrefab;

		public GameObject smallSpritePrefab;

		public int hardCurrencyAdd = 2;
	}

	public List<Rank> ranks;

	public int GetRank(int value)
	{
		if (ranks == null || ranks.Count <= 0)
		{
			return -1;
		}
		// Scans to the first unmet requirement; with requirements 0, 100, 250, a value of 120
		// gives 1, and a value below the first still gives 0.
		int result = 0;
		for (int i = 0; i < ranks.Count; i++)
		{
			if (value >= ranks[i].valueRequired)
			{
				result = i;
				continue;
			}
			return result;
		}
		return result;
	}

	public int GetXpForRankIndex(int index)
	{
		// Needs a non-empty list and a non-negative index.
		if (index >= ranks.Count)
		{
			return ranks[ranks.Count - 1].valueRequired;
		}
		return ranks[index].valueRequired;
	}

	public int GetRemainingValue(int value)
	{
		if (ranks == null || ranks.Count <= 0)
		{
			return -1;
		}
		for (int i = 0; i < ranks.Count; i++)
		{
			// Distance to the next unmet requirement: with 0, 100, 250, a value of 120 gives 130;
			// it gives 0 once every rank is reached.
			if (value < ranks[i].valueRequired)
			{
				return ranks[i].valueRequired - value;
			}
		}
		return 0;
	}

	public GameObject GetRankIconPrefab(int index)
	{
		if (ranks == null || ranks.Count <= 0 || index < 0)
		{
			return null;
		}
		if (index >= ranks.Count)
		{
			return ranks[ranks.Count - 1].spritePrefab;
		}
		return ranks[index].spritePrefab;
	}

	public GameObject GetRankIconSmallPrefab(int index)
	{
		if (ranks == null || ranks.Count <= 0 || index < 0)
		{
			return null;
		}
		if (index >= ranks.Count)
		{
			return ranks[ranks.Count - 1].smallSpritePrefab;
		}
		return ranks[index].smallSpritePrefab;
	}

	public string GetRankName(int index)
	{
		if (ranks == null || ranks.Count <= 0 || index < 0)
		{
			return string.Empty;
		}
		if (index >= ranks.Count)
		{
			return Localization.Get(ranks[ranks.Count - 1].rankName);
		}
		return Localization.Get(ranks[index].rankName);
	}

	public int GetHardCurrency(int pRankIndex)
	{
		if (ranks == null || ranks.Count <= 0 || pRankIndex < 0)
		{
			return 0;
		}
		if (pRankIndex >= ranks.Count)
		{
			return ranks[ranks.Count - 1].hardCurrencyAdd;
		}
		return ranks[pRankIndex].hardCurrencyAdd;
	}
}
