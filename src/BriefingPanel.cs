/*
 * Panel that shows one challenge mission from a list, with arrows to page through that list. Show
 * chooses the locked or start button, the stripes, the screenshot, the counter text and the
 * progress bar, then hands the mission to the slot view. Previous and Next find the slot's current
 * mission in its list, store the neighbour in the static current mission and call Show again. When
 * the list has one entry or arrows are disabled, the arrows and counter are hidden and survival
 * missions get their own label and number. Completion animation advances to the next mission after
 * half a second.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityHelpers;

public class BriefingPanel : MonoBehaviour
{
    public ChallengeMissionSlot missionSlot;
    public GameObject closeButton;

    public GameObject nextButton;
    public GameObject previousButton;
    public GameObject missionLockedButton;
    public GameObject missionStartButton;

    public UIText missionCounter;
    public UIProgressBar progressBar;

    public UISprite stripes;
    
    public GameObject newLabel;

    public UITexture screenshot;
    public Texture fallBackScreenshot;

    void Start()
    {
        if (closeButton != null)
        {
            closeButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                Hide();
            };
        }

        if (previousButton != null)
        {
            previousButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                Previous();
            };
        }

        if (nextButton != null)
        {
            nextButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                Next();
            };
        }
    }



    /// <summary>
    /// The trigger fires only when the label is assigned; the label object must carry an Animator.
    /// </summary>
    public void HideNewLabel()
    {
        if ((bool) newLabel)
        {
            newLabel.GetComponent<Animator>().SetTrigger("Hide");
        }
    }

    public void ShowNewLabel()
    {
        if ((bool) newLabel)
        {
            newLabel.GetComponent<Animator>().SetTrigger("Start");
        }
    }

    /// <summary>
    /// Uses the TriggerAnimations component on the previous-arrow object, so that object must have
    /// one.
    /// </summary>
    public void AnimateDescription()
    {
        previousButton.GetComponent<TriggerAnimations>().Trigger();
    }

    /// <summary>
    /// At the first mission targetMission stays null. The static current mission is then cleared
    /// and Show hides the panel.
    /// </summary>
    public void Previous()
    {
        ChallengeMission targetMission = null;
        int indexInMissionSet = missionSlot.missionsArray.IndexOf(missionSlot.mission);
        if (indexInMissionSet > 0)
        {
            targetMission = missionSlot.missionsArray[indexInMissionSet - 1];
        }
        ChallengeMissionSetSlot.currentMission = targetMission;
        Show(targetMission, missionSlot.set, missionSlot.missionsArray);

	    HideNewLabel();
	}

    /// <summary>
    /// Unlike Previous, stepping past the last mission does nothing, and the panel stays on the
    /// current mission.
    /// </summary>
    public void Next()
    {
        ChallengeMission targetMission = null;
        int indexInMissionSet = missionSlot.missionsArray.IndexOf(missionSlot.mission);
        if (indexInMissionSet < missionSlot.missionsArray.Count - 1)
        {
            targetMission = missionSlot.missionsArray[indexInMissionSet + 1];
        }
        if (targetMission != null)
        {
            ChallengeMissionSetSlot.currentMission = targetMission;
            Show(targetMission, missionSlot.set, missionSlot.missionsArray);
        }
    }

    public void Show(ChallengeMission mission, ChallengeMissionSet set, List<ChallengeMission> missionsArray, bool disableArrows = false, bool locked = false, bool striped = false, bool animateCompletion = false, bool animateNewSpecops = false)
    {
		locked = false;
		Debug.Log("missionsArray.missionSetName() = " + set.missions.Count());

        HideNewLabel();

        // A null mission closes the panel, which is how Previous leaves from the first entry.
        if (mission == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (mission.Locked || locked)
        {
            missionLockedButton.SetActive(true);
            missionStartButton.SetActive(false);
        }
        else
        {
            missionLockedButton.SetActive(false);
            missionStartButton.SetActive(true);
        }
        if ((bool)stripes)
        {
            if (striped)
            {
                stripes.gameObject.SetActive(true);
            }
            else
            {
                 stripes.gameObject.SetActive(false);
            }
        }

        // The slot view is built before the counter is computed, because the index below is read
        // from missionSlot.mission.
        missionSlot.CreateMissionView(mission, set, missionsArray, 0,  animateCompletion);

        gameObject.SetActive(true);

		// After the 0.5 delay, Next moves on and the menu blocker is released. On the last entry
		// Next changes nothing, but the blocker is still released.
		if (animateCompletion) 
		{
			Delayed.Call (0.5f, delegate() {

				Next();
				MenuScreenBlocker.Unblock ();
			});
		}

		// A one-entry list has nothing to page through, so arrows are forced off.
		if(missionsArray != null && missionsArray.Count == 1)
			disableArrows = true;

		if (progressBar != null)
			progressBar.value = 0;

        if (disableArrows)
        {
            if (previousButton != null)
                previousButton.SetActive(false);
            if (nextButton != null)
                nextButton.SetActive(false);
            
            if(missionCounter != null)
                missionCounter.text = string.Empty;
			
			if (mission.missionType == ChallengeMission.Type.survival) {
				// Survival missions are numbered by finished count plus one (3 finished gives 4),
				// and that number is written onto the mission itself.
				int numMission = set.SurvivalMissionFinishedCount + 1;
				if(missionCounter != null)
                    missionCounter.text = Localization.Get("missionPanelSurvival");
				
				mission.missionIndex = numMission;
            }

			if (screenshot != null && mission.missionType == ChallengeMission.Type.survival && fallBackScreenshot != null)
			{
				screenshot.mainTexture = fallBackScreenshot;
			}

        }
        else
        {
            // Types other than primary and specOp keep this label and leave the progress bar at
            // the 0 set above.
            string missionTypeString = "Mission";

			if (mission.missionType == ChallengeMission.Type.primary) {
				missionTypeString = Localization.Get("missionPanelPrimary");
				if (progressBar != null)
					progressBar.value = set.GetMainMissionProgress ();
			} else if (mission.missionType == ChallengeMission.Type.specOp) {
				missionTypeString = Localization.Get("missionPanelSpecOps");
				if (progressBar != null)
					progressBar.value = set.GetSpecOpsProgress ();
			}

            // Only primary and specOp missions use their own screenshot. Otherwise the fallback is
            // used if it is assigned; if not, the texture is left unchanged.
            if (screenshot != null && mission.missionScreenshot != null &&
                (mission.missionType == ChallengeMission.Type.primary || mission.missionType == ChallengeMission.Type.specOp))
            {
				screenshot.mainTexture = mission.missionScreenshot;
            }
            else if (screenshot != null && fallBackScreenshot != null)
            {
				screenshot.mainTexture = fallBackScreenshot;
            }
            
            // The counter is 1-based: the second mission of five reads the type label, a colour
            // tag, then 2 OF 5.
            int myMissionIndex = missionsArray.IndexOf(missionSlot.mission);
            if(missionCounter != null)
                missionCounter.text = missionTypeString + " [f77d02]" + (myMissionIndex + 1) + " OF " + missionsArray.Count;
			// Index 0 hides the previous arrow and the last index hides the next arrow, matching
			// what Previous and Next can reach.
			if (previousButton != null)
			{
				if (myMissionIndex == 0)
				{
					previousButton.SetActive(false);
				}
				else
				{
					previousButton.SetActive(true);
				}
			}
			if (nextButton != null)
			{
				if (myMissionIndex == missionsArray.Count - 1)
				{
					nextButton.SetActive(false);
				}
				else
				{
					nextButton.SetActive(true);
				}
			}
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
