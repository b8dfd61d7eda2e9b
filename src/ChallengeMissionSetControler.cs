/*
 * Drives the map screen of one mission set, showing one chapter at a time: up to five primary
 * mission buttons, plus that chapter's survival and spec ops buttons. OnEnable picks the mission
 * to highlight and calls SetMapUI; the next and previous buttons call SetMapUI again with a
 * neighbouring chapter. A counter runs across all buttons of the chapter, so each button gets its
 * position on the map.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityHelpers;


public class ChallengeMissionSetControler : MonoBehaviour {

	public ChallengeMissionSet missionSet;

	public GameObject nextButton;
	public GameObject previousButton;

	public GameObject[] mapRoot_primary;
	public GameObject mapRoot_spec;
	public GameObject mapRoot_survival;

	public BriefingPanel briefing;
	public BriefingPanel bossbriefing;

	private int _chapterId;

	/// <summary>
	/// Set in Awake to the most recently awakened controller.
	/// </summary>
	public static ChallengeMissionSetControler instance;

	void Awake()
	{
		instance = this;
	}

    /// <summary>
    /// A current mission of a non-primary type takes priority over the current main mission. If no
    /// primary mission is unlocked, the first one is unlocked and chosen, or the second one once
    /// the tutorial is passed, which needs at least two missions.
    /// </summary>
    private void OnEnable()
    {
        var mission = missionSet.GetCurrentMainMission();
		if(ChallengeBalance.instance.currentMission != null && ChallengeBalance.instance.currentMission.missionType != ChallengeMission.Type.primary)
			mission = ChallengeBalance.instance.currentMission;
		
    	if(mission == null)
        {   
        	mission = missionSet.missions[0];
        	missionSet.missions[0].Locked = false;
            if(TutorialManager.TutorialPassed() )
            {
				missionSet.missions[1].Locked = false;
				mission = missionSet.missions[1];
            }     
        }
        SetMapUI(mission.chapterId, mission);
    }

    private void OnDisable()
    {
    }


	/// <summary>
	/// chapterId indexes mapRoot_primary and selects primary missions chapterId*5 to chapterId*5+4.
	/// </summary>
	private void SetMapUI(int chapterId, ChallengeMission selectMission = null)
	{
		_chapterId = chapterId;

		int chapterMissionCounter = 0;
		for (int i = 0; i < mapRoot_primary.Length; i++) 
		{
			mapRoot_primary[i].SetActive(false);
		}
		GameObject mapRootPrimary = mapRoot_primary[_chapterId];
		mapRootPrimary.SetActive(true);

		bool missionSelected = false;
		// Slots are child objects named "1" to "5" under the chapter's map root.
		for (int i = 1; i < 6; i++) 
		{
			GameObject mission = mapRootPrimary.FindGameObjectWithNameInChilds(i.ToString());
			mission.SetActive(true);
			ChallengeMissionButton missionButton = mission.GetComponentOnSelfOrInChilds<ChallengeMissionButton>();

			// E.g. chapter 2, slot 3 maps to list position 2*5+3-1 = 12; slots past the end of the
			// list are hidden.
			int missionIndexInSetList = (_chapterId * 5 + i) - 1;
			//sometimes chapters does't have exact 5 levels
			if (missionIndexInSetList < missionSet.missions.Count)
			{
				ChallengeMission missionInfo = missionSet.missions [_chapterId * 5 + i - 1];
				bool isSelected = false;
				if (!missionSelected)
				{
					//select mission that was passed in params
					if (selectMission != null)
					{
						isSelected = selectMission.UniqueKey.Equals(missionInfo.UniqueKey);
						missionSelected = isSelected;
					}
					else
					{
						// Without a requested mission, a slot is highlighted if it is the
						// chapter's unfinished first slot or the set's current main mission.
						// Otherwise slot 5 or the set's last mission gets isSelected without
						// setting missionSelected.
						if (i == 1 && !missionInfo.HasAlreadyFinishedMission)
						{
							isSelected = true;
						}
						if (missionSet.GetCurrentMainMission().UniqueKey.Equals(missionInfo.UniqueKey))
						{
							isSelected = true;
						}
						missionSelected = isSelected;
						if (!missionSelected)
						{
							isSelected = i == 5 || missionIndexInSetList == missionSet.missions.Count - 1;
						}
					}

				}
					missionButton.InitUI(missionInfo, missionSet, missionSet.missions, chapterMissionCounter, isSelected);
					chapterMissionCounter++;
			}
			else
			{
				mission.SetActive(false);
			}
		} 


		//survival mission logic
		ChallengeMission surivalMission = missionSet.GetSurvivalMission();
		//set survival selected
		for (int i = 0; i < mapRoot_survival.transform.childCount; ++i) 
		{
			GameObject refGameObject = mapRoot_survival.transform.GetChild(i).gameObject;
			// The survival button shows only when the mission just drawn belongs to this chapter,
			// so each call, including every page turn, pops a new draw from the set's survival
			// queue.
			if (surivalMission != null && surivalMission.chapterId == _chapterId && refGameObject.name.Equals(_chapterId.ToString()))
			{
				refGameObject.SetActive(true);
				ChallengeMissionButton missionButton = refGameObject.GetComponentOnSelfOrInChilds<ChallengeMissionButton>();
				// Survival and spec ops buttons are highlighted only when no primary slot matched
				// the requested mission and its type matches.
				bool isSelected = !missionSelected && selectMission != null && selectMission.missionType == ChallengeMission.Type.survival;
				missionButton.InitUI(surivalMission, missionSet, missionSet.survival, chapterMissionCounter, isSelected);
				chapterMissionCounter++;
			}
			else
			{
				refGameObject.SetActive(false);
			}
		}

		//spec ope logic
		var harborSpecOps = missionSet.specOps;
		// The loop keeps overwriting, so the last spec op of the chapter wins.
		ChallengeMission specOpsMission = null;
		foreach (var mission in harborSpecOps)
		{
			if (mission.chapterId == chapterId)
			{
				specOpsMission = mission;
			}
		}
		//set spec ops selected
		for (int i = 0; i < mapRoot_spec.transform.childCount; ++i) 
		{
			GameObject refGameObject = mapRoot_spec.transform.GetChild(i).gameObject;
			if (specOpsMission != null && refGameObject.name.Equals(_chapterId.ToString()))
			{
				refGameObject.SetActive(true);
				ChallengeMissionButton missionButton = refGameObject.GetComponentOnSelfOrInChilds<ChallengeMissionButton>();
				bool isSelected = !missionSelected && selectMission != null && selectMission.missionType == ChallengeMission.Type.specOp;
				missionButton.InitUI(specOpsMission, missionSet, missionSet.specOps, chapterMissionCounter, isSelected);
				chapterMissionCounter++;
			}
			else
			{
				refGameObject.SetActive(false);
			}
		}
		
		if (_chapterId == 0) {
			previousButton.SetActive (false);
		} else {
			previousButton.SetActive (true);
		}
		
		// Next hides when no mission exists past this chapter, e.g. with 12 missions chapter 1
		// gives 2*5+1 = 11 (shown) and chapter 2 gives 16 (hidden).
		if ((_chapterId + 1) * 5 + 1 > missionSet.missions.Count) {
			nextButton.SetActive (false);
		} else {
			nextButton.SetActive (true);
		}

		// Handlers are assigned on each call; page turns call SetMapUI without a mission to
		// select, so the highlight falls back to the rules above.
		if (nextButton)
        	nextButton.SafeComponent<UIButtonDelegate>().onClickHandler = () => Next();
        if (previousButton)
        	previousButton.SafeComponent<UIButtonDelegate>().onClickHandler = () => Previous();
	}


	private void Previous()
	{
	    SetMapUI(_chapterId - 1);
	}

    private void Next()
    {
	    SetMapUI(_chapterId + 1);
	}

}
