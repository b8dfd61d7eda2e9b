/*
 * Hides its object when a chosen mission in the set is locked, and shows lockIcon while a chosen
 * mission or spec op is still unfinished.
 */
using UnityEngine;

public class DisableWhenMissionIsNotCompleted : MonoBehaviour
{
    public ChallengeMissionSet set;
    public int missionIndex;

    public int unLockMissionIndex;
    public int unLockSpecIndex;
    public GameObject lockIcon;

    void Start()
    {
        if (set.missions[missionIndex].Locked)
        {
            gameObject.SetActive(false);
        }
        if(lockIcon != null)
        {
            bool unLock = false;
            // A negative index turns this check off; an index past the end is clamped to the last
            // entry.
            if(unLockMissionIndex >= 0)
            {
                if(unLockMissionIndex >= set.missions.Count)
                {
                    unLockMissionIndex = set.missions.Count - 1;
                }
                unLock = !set.missions[unLockMissionIndex].HasAlreadyFinishedMission;
            }

            if(unLockSpecIndex >= 0)
            {
                if(unLockSpecIndex >= set.specOps.Count)
                {
                    unLockSpecIndex = set.specOps.Count - 1;
                }
                unLock = unLock ||  !set.specOps[unLockSpecIndex].HasAlreadyFinishedMission;
            }
           
            // Either unfinished requirement is enough to show the icon.
            lockIcon.SetActive(unLock);
       }
    }
}
