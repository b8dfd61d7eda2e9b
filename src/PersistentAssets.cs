using UnityEngine;

using UnityHelpers;

/// <summary>
/// Holds all persistent assets.
/// </summary>
public class PersistentAssets : MonoSingleton<PersistentAssets>
{
    /// <summary>
    /// Ranks definitions
    /// </summary>
    [Tooltip("Ranks definitions")]
    public RanksDefinition ranks;

    /// <summary>
    /// All missions from all worlds.
    /// </summary>
    [Tooltip("All missions from all worlds")]
    public AllChallengeMissions allWorldsMissions;

    /// <summary>
    /// All weapons from the arsenal that can be bought in game.
    /// </summary>
    [Tooltip("All weapons from the arsenal that can be bought in game")]
    public GearItemCollection weaponsToBuy;

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
