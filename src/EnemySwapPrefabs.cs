using UnityEngine;

/// <summary>
/// Sits on the "Player container". An enemy spawned with a shield replacement walks a copy of its
/// path in which shieldActionToReplace is swapped for shieldActionAsReplacement.
/// </summary>
public class EnemySwapPrefabs : MonoBehaviour
{
	public EnemyCommandCustom shieldActionToReplace;
	public EnemyCommandCustom shieldActionAsReplacement;
}
