/*
 * Component holding a single public integer mask and no behavior.
 */
using UnityEngine;

public class EnemyCommandToggleHUDHelper : MonoBehaviour
{
    public int mask;

}
