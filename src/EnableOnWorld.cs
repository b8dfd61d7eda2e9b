/*
 * In Start, if the current challenge set's world matches world, sets target active or inactive as
 * enable says, or this object when no target is assigned.
 */
using UnityEngine;
using UnityHelpers;

public class EnableOnWorld : MonoBehaviour
{
    public GameObject target;
    public ChallengeMissionSet.World world;
    public bool enable = true;

    void Start()
    {
        if (ChallengeBalance.instance.currentSet.world == world)
        {
            if (target == null)
            {
                gameObject.SetActive(enable);
            }
            else
            {
                target.SetActive(enable);
            }
        }
    }
}
