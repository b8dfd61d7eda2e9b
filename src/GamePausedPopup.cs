/*
 * A singleton popup shown while a challenge mission is paused. Each time it is enabled, it
 * refreshes its title and description from ChallengeBalance's current mission. It also dispatches
 * analytics events with the tag "ingamePause" when it opens and closes.
 */
using UnityEngine;
using UnityHelpers;

public class GamePausedPopup : MonoSingleton<GamePausedPopup> 
{
	public MissionTopBarController topBarController;
	public UIText contentTitle;
	public UIText description;
	
	protected void OnEnable()
	{
		UpdateContent();

		Evt<string>.Dispatch("GameAnalytics.NewPopup", "ingamePause");
	}

	protected void OnDisable()
	{
		Evt<string>.Dispatch("GameAnalytics.PopupClosed", "ingamePause");
	}

	protected virtual void UpdateContent()
	{
		ChallengeMission mission = ChallengeBalance.instance.currentMission;
		// The popup must only be enabled while a current mission is set, or enabling it throws.
		if (mission == null)
		{
			throw new System.Exception("Current Mission must not be null!");
		}

		if (mission.missionType == ChallengeMission.Type.primary)
		{
			string missionIndex = mission.missionIndex.ToString();
			string missionSetName = ChallengeBalance.instance.currentSet.missionSetName;
			string descriptionInMission = string.Empty;
			// Primary missions build a localization key from descriptionInMission plus the mission
			// index. Only the set named "METRO" puts an underscore between them: with key "desc"
			// and index 3, that gives "desc_3" in METRO and "desc3" in any other set.
			if (missionSetName == "METRO") {
				descriptionInMission = mission.descriptionInMission + "_" + missionIndex;
			} else {
				descriptionInMission = mission.descriptionInMission + missionIndex;
			}
			description.text = Localization.Get(descriptionInMission, true);
		}
		else
		{
			description.text = Localization.Get(mission.descriptionInMission, true);
		}
		contentTitle.text = mission.LocalizedName;
	}

	/// <summary>
	/// This only forwards to the singleton base, which has to run for the instance to be released.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
}
