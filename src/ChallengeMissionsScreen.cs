/*
 * Keeps the challenge mission list's unlock state current whenever the screen is enabled or a
 * "SetMissionSet" event names a mission view. Refresh clears the content container, unlocks the
 * first set, and unlocks that set's second mission once the tutorial is passed. It then unlocks
 * locked sets in order while their first mission is open. The recommended weapon power is
 * published from the last open set. The activity button opens the activities popup.
 */
using UnityEngine;

public class ChallengeMissionsScreen : MonoBehaviour {
    public AllChallengeMissions allMissions;
    public float width = 850.0f;
    public ChallengeMissionSetSlot missionSlot;
    public GameObject content;
    public GameObject closeButton;
    public UIButtonDelegate m_buttonActivity;

    public int missionSetYOffset;

    private void OnEnable()
    {
        Refresh();
        // The handler is paired with the Unregister in OnDisable, so events only reach this screen
        // while it is enabled.
        EvtBase<EvtDelegate<string>>.Register("SetMissionSet", SetMissionSet);
        m_buttonActivity.onClickHandler = () =>
        {
            Debug.Log("m_buttonActivity m_buttonActivity");
            ActivitiesMainPopup.Instance.Show();
        };
    }

    private void OnDisable()
    {
        EvtBase<EvtDelegate<string>>.Unregister("SetMissionSet", SetMissionSet);
    }

    private ChallengeMissionSet currentSet;
    /// <summary>
    /// Takes the first set whose missionViewName matches; if none matches, currentSet keeps its
    /// earlier value, and Refresh runs either way.
    /// </summary>
    private void SetMissionSet(string viewName)
    {
        foreach (ChallengeMissionSet set in allMissions.missionSets)
        {
            if (set.missionViewName == viewName)
            {
                currentSet = set;
                break;
            }
        }

        Refresh();
    }

    private void Refresh()
    {
        if (currentSet == null)
        {
            currentSet = allMissions.missionSets[0];
        }

        // Every child under content is destroyed; Unity's Destroy takes effect at the end of the
        // frame.
        foreach (Transform child in content.transform)
        {
            Destroy(child.gameObject);
        }

        if (allMissions.missionSets.Count > 0)
        {
            allMissions.missionSets[0].Locked = false;
            if (TutorialManager.TutorialPassed())
            {
                allMissions.missionSets[0].missions[1].Locked = false;
            }
        }

        //Unlock checkpoint set if the previous is cleared
        ChallengeMissionSet previousSet = null;
        // For sets A (open), B (locked, first mission open) and C (locked, first mission locked),
        // B is unlocked and becomes previousSet, and the walk stops at C.
        foreach (ChallengeMissionSet set in allMissions.missionSets)
        {
            if (!set.Locked)
            {
                previousSet = set;
            }
            else
            {
                if (set.missions[0].Locked == false)
                {
                    set.Locked = false;
                    previousSet = set;
                }
                else //It's the first locked checkpoint
                {
                    break;
                }
            }
        }

        // previousSet is the last set left open by the walk above.
        if (previousSet != null)
        {
            UserPreferences.CurrentRecommendedWeaponPower =
                previousSet.GetCurrentMainMission().RecommendedWeaponPower;
        }
    }
}
