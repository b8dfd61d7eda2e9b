/*
 * Serializable reward kinds: none, two currencies, two named weapons, or a boost pack.
 */
using UnityEngine;

[System.Serializable]
public enum RewardType
{
    NONE,

    SOFT_CURRENCY,

    HARD_CURRENCY,

    GLOCK,

    DESERT_EAGLE,

    PACK_BOOSTS
}
