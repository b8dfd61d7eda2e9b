/*
 * Fills a mission briefing panel with the localized name and description of ChallengeBalance's
 * current mission each time it is enabled, and wires its OK button to start play. Clicking OK
 * sends a screen-shown analytics event, hides the movie strips, calls
 * PlayerManager.GoButtonClicked, deactivates the panel and then sends a mission-started event.
 * Primary missions build their localization keys from the mission index. Other missions use the
 * mission's own localized name and description key.
 */
using System;
using UnityEngine;
using UnityHelpers;

using Random = UnityEngine.Random;

public class InGameBriefing : MonoBehaviour
{
	public UIText missionName;
	public UIText description;
	public GameObject okButton;
	
	private void Awake()
	{
		// The mission is read when the button is clicked, not when the panel wakes, so both
		// analytics events name the mission current at that moment.
		okButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate {
			
			var mission = MonoSingleton<ChallengeBalance>.instance.currentMission;
			Evt<string>.Dispatch("GameAnalytics.NewScreenShowed", mission.missionName);
			
			var gio = this.GetComponent<UIGenericInOut>();
			EnemyCommandShowHideMovieStrips.ShowHideMovieStrips(false, 0.01f);
			MonoSingleton<PlayerManager>.instance.GoButtonClicked();
			this.gameObject.SetActive(false);
			
			Evt<ChallengeMission>.Dispatch("GameAnalytics.MissionStarted", mission);
		};
	}
	
	private void OnEnable()
	{
		if (MonoSingleton<ChallengeBalance>.instance.currentMission != null)
		{
			var currentMission = MonoSingleton<ChallengeBalance>.instance.currentMission;
			var currentSet = MonoSingleton<ChallengeBalance>.instance.currentSet;
			
			if (currentMission.missionType == ChallengeMission.Type.primary)
			{
				string missionIndex = currentMission.missionIndex.ToString();
				string missionSetName = currentSet.missionSetName;
				string name = string.Empty;
				string p_description = string.Empty;
				// In the METRO set, keys put an underscore before the index. Index 2 gives
				// "levelprimaryname_2" there and "levelprimaryname2" in every other set.
				if (missionSetName == "METRO")
				{
					name = "levelprimaryname_" + missionIndex;
					p_description = currentMission.descriptionInMission + "_" + missionIndex;
				}
				else
				{
					name = "levelprimaryname" + missionIndex;
					p_description = currentMission.descriptionInMission + missionIndex;
				}
				missionName.text = Localization.Get(name, true);
				description.text = Localization.Get(p_description, true);
				if (!currentMission.HasAlreadyFinishedMission)
				{
					// Only on a first attempt at missions 3, 4 or 5 is an extra line, wrapped in
					// NGUI color markup, appended to the localized description.
					if (currentMission.missionIndex == 3 || currentMission.missionIndex == 4 || currentMission.missionIndex == 5)
					{
						description.text = description.text + "\n[E3C006]已为您切换为火力最强的武器[-]";
					}
				}
			}
			else
			{
				missionName.text = MonoSingleton<ChallengeBalance>.instance.currentMission.LocalizedName;
				description.text = Localization.Get(MonoSingleton<ChallengeBalance>.instance.currentMission.descriptionInMission, true);
			}
		}
	}

}
