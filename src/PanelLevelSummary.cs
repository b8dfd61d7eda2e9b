/*
 * Drives the end-of-mission summary panel. Awake adds the mission's expected XP to the stored
 * total, places the rank label and XP bar at the pre-award position, and saves reward data. The
 * animator's GotXp flag and the Animate methods then play the count-ups and the bar fill.
 * CheckRankUpPopup queues rank-up, boost, gun, unlock and minigun popups on the RewardsController
 * schedule and ends with OnPopupsDisplayed, which shows the next button and dispatches the summary
 * event. Awake must run first, because it fills the XP and rank fields the other methods read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityHelpers;


public class PanelLevelSummary : MonoBehaviour
{
	public struct Events
	{
		public const string SUMMARY_POPUPS_DISPLAYED = "PanelLevelSummary.SUMMARY_POPUPS_DISPLAYED";
	}

	public const string EVT_NEXT_BTN_APPEARED = "MissionResultNextBtnAppeared";
	/// <summary>
	/// Static, so other scripts can read whether the next button has appeared; Awake resets it and
	/// CheckRankUpPopup sets it.
	/// </summary>
	public static bool nextBtnAppeared = false;
	public AudioClip cashSound;
	
	public UILabel currentLevel;
	public UIProgressBar xpProgressBar;
	public UILabel expByNextRankExp;

	public UIExtendedLocalize nextLevelText;
	public GameObject nextButton;

	/// <summary>
	/// XP in points: previousXp is the total before the award, currentXp the total after it, and
	/// addedXp the difference.
	/// </summary>
	private float currentXp;
	private float previousXp;
	private float addedXp;

	/// <summary>
	/// Fill fraction of currentXp within the current rank; min and max are that rank's XP bounds.
	/// </summary>
	private float progress;
	private float max, min;

	private int currentRank;
	private int previousRank;

	/// <summary>
	/// When true and the mission is not survival, rewards are neither saved nor shown.
	/// </summary>
	private bool missionHasFinished = false;
	private int mainReward, bonusReward;
	
	Animator anim;
	
	void Awake ()
	{
		anim = GetComponent<Animator>();

        // The award is written to UserPreferences here. Every later rank lookup therefore sees the
        // new total, while previousXp and previousRank keep the old one.
        RanksDefinition ranksCsv = PersistentAssets.instance.ranks;
        previousRank = ranksCsv.GetRank(UserPreferences.XpCount);
        previousXp = UserPreferences.XpCount;
        addedXp = ChallengeBalance.instance.currentMission.GetExpectedXP();
        UserPreferences.XpCount += (int)addedXp;
        currentXp = UserPreferences.XpCount;
        missionHasFinished = ChallengeBalance.instance.currentMission.HasAlreadyFinishedMission;

        if (ranksCsv != null)
        {
            currentRank = ranksCsv.GetRank((int)currentXp);
            min = ranksCsv.GetXpForRankIndex(currentRank);
            max = ranksCsv.GetXpForRankIndex(currentRank + 1);
            // Equal bounds would divide by zero, so the bar counts as full. Example: min 1000, max
            // 1500 and current 1200 give 0.4.
            if (max == min)
                progress = 1f;
            else
                progress = (currentXp - min) / (max - min);
        }
		
		if (expByNextRankExp)
		{
			// Shows the current XP against the next rank's threshold, for example 1200 / 1500.
			expByNextRankExp.text = currentXp.ToString() + " / " + max;
		}
        
        // On a rank up the bar starts at the old XP within the old rank's span; previous XP 1300
        // in the span 1000 to 1500 gives 0.6. The label shows currentRank, which for a single rank
        // up equals the old rank's one-based number. AnimateProgressBarCor switches the label
        // after the fill.
        if (previousRank < currentRank)     // rank up
        {
            float prevRankMinXp = ranksCsv.GetXpForRankIndex(previousRank);
            float prevRankMaxXp = ranksCsv.GetXpForRankIndex(currentRank);

            currentLevel.text = Localization.Get("statRank", true) + " " + currentRank;
            xpProgressBar.value = (previousXp - prevRankMinXp) / (prevRankMaxXp - prevRankMinXp);
        }
        else                                // no rank up
        {
            // Rank indexes are zero-based, so the label adds one.
            currentLevel.text = Localization.Get("statRank", true) + " " + (currentRank+1);
            xpProgressBar.value = (max == min) ? 1f : (previousXp - min) / (max - min);
        }

        if (anim)
        {
            // GotXp is false when the mission grants no XP.
            anim.SetBool("GotXp", (addedXp > 0f));
        }

		// Mission type
		if(ChallengeBalance.instance.currentMission.missionType == ChallengeMission.Type.survival)
		{
			// Survival missions label the button with the back text; boss missions and all other
			// types use the ok text.
			nextLevelText.SetKey(Localization.Get("backbutton", true));
		}
		else if(ChallengeBalance.instance.currentMission.missionType == ChallengeMission.Type.boss)
		{
			nextLevelText.SetKey(Localization.Get("okbutton", true));
		}
		else
		{
			nextLevelText.SetKey(Localization.Get("okbutton", true));
		}

		// Stays hidden until the popups finish; OnPopupsDisplayed or the queued minigun entry
		// turns it back on.
		nextBtnAppeared = false;
		nextButton.SetActive(false);

		// The child map button always targets the harborIn view.
		GameObject nextButtObj = gameObject.FindGameObjectWithNameInChilds("NextButton");
		if(nextButtObj != null)
		{
			string name = "harborIn";
			nextButtObj.GetComponent<SwitchSceneMapButton>().SetViewName(name);
		}

		// Saving in Awake records the rewards even if CheckRankUpPopup never runs.
		SaveMissionDatas();
    }

	/// <summary>
	/// Builds the popup queue. Each reward becomes a RewardsSchedule entry that waits 0.5 s and
	/// then shows its popup. OnPopupsDisplayed goes last, and StartSchedule runs the queue. Only
	/// survival missions and missions not finished before get popups; for any other mission the
	/// next button appears at once.
	/// </summary>
	public void CheckRankUpPopup()
	{
		nextBtnAppeared = true;
		Evt.Dispatch(EVT_NEXT_BTN_APPEARED);

		if(ChallengeBalance.instance.currentMission.missionType == ChallengeMission.Type.survival || !missionHasFinished)
		{
			RanksDefinition ranksCsv = PersistentAssets.instance.ranks;
			bool showRewards = false;

			// Clearing first drops entries left by an earlier summary, so the queue holds only
			// this mission's popups.
			RewardsController.RewardsSchedule.Clear();

			// XpCount already includes this mission's XP, which was added in Awake.
			int newRank = ranksCsv.GetRank(UserPreferences.XpCount);

			if(newRank > previousRank)
			{
				showRewards = true;
				RewardsController.RewardsSchedule.Add(()=> {
					UnityHelpers.Delayed.Call(0.5f, new UnityHelpers.Call.Delegate(()=> {
							// Only every fifth rank carries a reward: newRank 4, 9 or 14 (5, 10 or
							// 15 when shown) gets SetRankUpReward; any other rank shows the
							// rank-up popup with noReward true.
							bool noReward = (newRank+1)%5 != 0;
							if(!noReward)
							{
								AbstractSingletonPopup<RewardsController>.instance.SetRankUpReward( newRank );
							}
							if(AbstractSingletonPopup<RewardsController>.exists)
							{
								AbstractSingletonPopup<RewardsController>.instance.ShowRankUp(noReward);
							}
							
						}), gameObject);
				});

				

			}
			else
			{
				// Without a rank up, the animator is told directly that the rank-up step is done.
				anim.SetTrigger("RankUpDone");
			}

			if(ChallengeBalance.instance.currentMission.BoostSampleReward)
			{
				showRewards = true;
				RewardsController.RewardsSchedule.Add(()=> {
					UnityHelpers.Delayed.Call(0.5f, new UnityHelpers.Call.Delegate(()=> {
						AbstractSingletonPopup<RewardsController>.instance.SetBoostRewards();
						if(AbstractSingletonPopup<RewardsController>.exists)
						{
							AbstractSingletonPopup<RewardsController>.instance.ShowBox();
						}
					}), gameObject);	
				});
				
			}

			if(ChallengeBalance.instance.currentMission.gunReward != null)
			{
				showRewards = true;
				RewardsController.RewardsSchedule.Add(() => {
					UnityHelpers.Delayed.Call(0.5f, new UnityHelpers.Call.Delegate(()=> {
						AbstractSingletonPopup<RewardsController>.instance.SetGunReward( ChallengeBalance.instance.currentMission.gunReward );
						if(AbstractSingletonPopup<RewardsController>.exists)
						{
							AbstractSingletonPopup<RewardsController>.instance.ShowBox();
						}
					}), gameObject);	
				});

				
			}

			// Length is checked first so an empty array is never indexed; only the first entry is
			// tested for null.
			if(ChallengeBalance.instance.currentMission.unlockGunReward.Length > 0 &&
				ChallengeBalance.instance.currentMission.unlockGunReward[0] != null)
			{
				showRewards = true;
				RewardsController.RewardsSchedule.Add(() => {
					
					UnityHelpers.Delayed.Call(0.5f, new UnityHelpers.Call.Delegate(()=> {
						AbstractSingletonPopup<RewardsController>.instance.SetUnlockReward( ChallengeBalance.instance.currentMission.unlockGunReward );
						if(AbstractSingletonPopup<RewardsController>.exists)
						{
							AbstractSingletonPopup<RewardsController>.instance.ShowBox();
						}
					}), gameObject);	
				});
				
			}
			else 
			{
				// The minigun gift is considered only when there is no unlock reward. For a
				// primary mission, missionIndex 2, 4 or 6 qualifies, while 0, 1, 3 or 5 does not.
				var m = ChallengeBalance.instance.currentMission;
				bool minigunFlag  = (
					MinigunGiftPopup.Instance.CanShow() &&
					ChallengeBalance.minigunpopFlag &&
					m.missionIndex>1 &&
					m.missionIndex%2==0 &&
					m.missionType==ChallengeMission.Type.primary);
					
				if (minigunFlag)
				{
					// When other popups are queued, the gift waits its turn and turns the next
					// button on itself. Alone, it shows at once and OnPopupsDisplayed below shows
					// the button.
					if(showRewards)
					{
						RewardsController.RewardsSchedule.Add(() => {
							UnityHelpers.Delayed.Call(0.2f, new UnityHelpers.Call.Delegate(()=> {
								MinigunGiftPopup.Instance.Show();
								nextButton.SetActive(true);
							}), gameObject);	
						});
					}
					else
					{
						MinigunGiftPopup.Instance.Show();
					}
				}

			}

			// OnPopupsDisplayed is appended last so the button and the event follow every queued
			// popup; with nothing queued, it runs now.
			if(showRewards)
			{
				RewardsController.RewardsSchedule.Add(OnPopupsDisplayed);	
			}
			else
			{
				OnPopupsDisplayed();
			}
			
			// StartSchedule is called even when nothing was queued.
			AbstractSingletonPopup<RewardsController>.instance.StartSchedule();
		}
		else
		{
			OnPopupsDisplayed();
		}
	}

	/// <summary>
	/// Saves reward data under the same mission and reward conditions that CheckRankUpPopup uses to
	/// queue popups. It then computes the main and bonus amounts used by the count-ups.
	/// </summary>
	void SaveMissionDatas()
	{
		if(ChallengeBalance.instance.currentMission.missionType == ChallengeMission.Type.survival || !ChallengeBalance.instance.currentMission.HasAlreadyFinishedMission)
		{
			RanksDefinition ranksCsv = PersistentAssets.instance.ranks;
			int newRank = ranksCsv.GetRank(UserPreferences.XpCount);
			// Only a rank up that lands on every fifth rank saves currency data and reports the
			// level-up. For example, previousRank 8 to newRank 9 qualifies, since 10 % 5 == 0.
			if(newRank > previousRank && (newRank+1)%5 == 0)
			{
				float reward = ranksCsv.GetHardCurrency(newRank);
				Evt<string, float>.Dispatch( "GameAnalytics.LevelUp", ranksCsv.GetRankName(newRank), reward );

				AbstractSingletonPopup<RewardsController>.instance.SaveRankUpRewardData( newRank );	
			}

			if(ChallengeBalance.instance.currentMission.BoostSampleReward )
			{
				AbstractSingletonPopup<RewardsController>.instance.SaveBoostRewardsData();
			}
			if( ChallengeBalance.instance.currentMission.gunReward != null )
			{
				AbstractSingletonPopup<RewardsController>.instance.SaveGunRewardData( ChallengeBalance.instance.currentMission.gunReward );
			}

			if(ChallengeBalance.instance.currentMission.unlockGunReward.Length > 0 &&
				ChallengeBalance.instance.currentMission.unlockGunReward[0] != null)
			{
				AbstractSingletonPopup<RewardsController>.instance.SaveUnlockRewardData( ChallengeBalance.instance.currentMission.unlockGunReward );
			}
			
			// Survival missions also advance the current set's survival finish counter.
			if(ChallengeBalance.instance.currentMission.missionType == ChallengeMission.Type.survival )
			{
				ChallengeBalance.instance.currentSet.UpdateSurvivalMissionFinishedCounter();
			}
		}
		
		// && binds tighter than ||, so survival missions always get the expected reward; other
		// missions get it only when mainTask exists and is done.
		mainReward = (ChallengeBalance.instance.mainTask!=null && ChallengeBalance.instance.mainTask.IsDone() || ChallengeBalance.instance.currentMission.missionType == ChallengeMission.Type.survival) ? ChallengeBalance.instance.currentMission.GetExpectedReward() : 0;
		// Headshot bonus times the last headshot kill count, truncated: 12.5 × 3 gives 37.
		bonusReward = (int)(DailyChallengeController.headshotBonus * ScoreManager.lastResults["HeadshotKillCount"]);
		ChallengeBalance.instance.currentMission.UpdateFinalReward();
	}

	void OnPopupsDisplayed()
	{
		nextButton.SetActive(true);
		// Inform other scripts
		Evt.Dispatch(PanelLevelSummary.Events.SUMMARY_POPUPS_DISPLAYED);
	}
    
    /// <summary>
    /// Fills the bar from the pre-award fraction to progress in 50 steps of about 0.016 s each,
    /// brightening the fill color on every step. On a rank up the range runs past 1.0 and wraps
    /// into the new rank. Afterwards the color is stepped back to its saved value.
    /// </summary>
    IEnumerator AnimateProgressBarCor()
    {
        float from = (currentXp - addedXp - min) / (max - min);
        float to = progress;

        Color previousColor = xpProgressBar.foregroundWidget.color;
        Color colorStep = new Color(0.05f, 0.05f, 0.05f);

        float step = 0.01f;
        float duration = 0.8f;
        float steps = 50f;
        float stepDelta = (progress - from) / steps;
        float waitTime = duration / steps;
        float tmin;
        float tmax;

        if (currentRank > previousRank)
        {            
            RanksDefinition ranksCsv = PersistentAssets.instance.ranks;
            tmin = ranksCsv.GetXpForRankIndex(previousRank);
            tmax = ranksCsv.GetXpForRankIndex(currentRank);

            // Example: ranks spanning 1000 to 1500 and 1500 to 2000, with XP going from 1300 to
            // 1700, give stepDelta (0.4 + 1 + 0.4) / 50 = 0.036. This is computed before from is
            // replaced; the loop then runs from 0.6 to 1.4.
            stepDelta = (progress + 1f - from) / steps;
            to ++;
            from = (currentXp - addedXp - tmin) / (tmax - tmin);
        }

		for(float i = from; i <= to; i += stepDelta)        // goes from 'from' (start progress) to 'to' (end progress)
        {

            xpProgressBar.foregroundWidget.color = xpProgressBar.foregroundWidget.color + colorStep;

            xpProgressBar.value = i;

            // Past 1.0 the shown value drops by one, so the bar restarts from empty for the new
            // rank.
            if(i >= 1f)     // we are reached 1
            {
                xpProgressBar.value = i - 1f;       // set current player rank progress bar in correct position
            }

            yield return new WaitForSeconds(waitTime);
        }

        if (currentRank > previousRank)
        {
            float nextLevelValue = progress;

            // A zero value is nudged to 0.001 so the bar is never set to exactly zero.
            if (nextLevelValue == 0f)        
                nextLevelValue = 0.001f;    

            xpProgressBar.value = nextLevelValue;
            // The label moves to the new rank's one-based number only after the fill.
            currentLevel.text = Localization.Get("statRank", true) + " " + (currentRank + 1);
        }
        
        yield return new WaitForSeconds(0.5f);

		// Dims the color by colorStep once per frame; the break ends the loop as soon as the color
		// matches the saved one.
		for(float i = to; i >= from; i -= stepDelta)
        {
            if (xpProgressBar.foregroundWidget.color != previousColor)
            {
                xpProgressBar.foregroundWidget.color = xpProgressBar.foregroundWidget.color - colorStep;
            }
            else
            {
                break;
            }
            xpProgressBar.alpha = 1;
            yield return new WaitForEndOfFrame();
        }
    }

	public void AnimateExp()
    {
        float delay = 0.6f;
        float min = 0.04f;
        
		// Dispatches the XP count-up from 0 to addedXp with a 0.6 s delay and a min of 0.04. The
		// cash sound plays after the same delay, and only if XP was gained.
		Evt<float,float,float,float>.Dispatch("AddedExp", 0f, addedXp, delay, min);

        if (addedXp > 0)
            UnityHelpers.Delayed.Call(delay, new UnityHelpers.Call.Delegate(() => { NGUITools.PlaySound(cashSound); }));
    }
    
    public void AnimateProgressBar()
    {
        // With no XP gained, the bar keeps the position set in Awake.
        if (addedXp > 0)
            StartCoroutine(AnimateProgressBarCor());
    }

	public void AnimateTotalAndReward()
	{
		float delay = 0.05f;
		float min = 0.04f;
		// The total counts up to main plus bonus and starts 1.6 times later, at 0.08 s.
		Evt<float,float,float,float>.Dispatch( "MainReward", 0f, mainReward, delay, min );
		Evt<float,float,float,float>.Dispatch( "AllReward", 0f, mainReward + bonusReward, delay*1.6f, min );
		UnityHelpers.Delayed.Call(delay, new UnityHelpers.Call.Delegate(()=> {NGUITools.PlaySound(cashSound); }));
	}

	public void AnimateBonus()
	{
		// Recomputes the same headshot bonus that SaveMissionDatas stored in bonusReward.
		int bonus = (int)(DailyChallengeController.headshotBonus * ScoreManager.lastResults["HeadshotKillCount"]);

		float delay = 0.05f;
		float min = 0.04f;
		Evt<float,float,float,float>.Dispatch( "BonusReward", 0f, bonus, delay, min );
		UnityHelpers.Delayed.Call(delay, new UnityHelpers.Call.Delegate(()=> {NGUITools.PlaySound(cashSound); }));
	}
}
