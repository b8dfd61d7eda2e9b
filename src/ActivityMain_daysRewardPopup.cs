/*
 * Shows a run of daily rewards, one slot per login day. A stored index, days_reward_day, counts
 * the slots already claimed. OnCreateView marks the slots below that index as collected, and marks
 * the slot at the index as collectable only when the login-day count equals that slot's day. While
 * enabled, the popup listens for the rewardItemCollect event; SetDaysRewardDay then saves the
 * advanced index, rebuilds the view and sends a count event for the first three claims.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class ActivityMain_daysRewardPopup : AbstractPopup
{
	public const string DAYS_REWARD_DAY = "days_reward_day";

	public UIButtonDelegate backButton;
	
	private UIPanel panel;

	private static ActivityMain_daysRewardPopup instance;

	private int curDaysRewardDay;

	[SerializeField]
	public List<RewardSlotDay> rewards = new List<RewardSlotDay>();

	public List<RewardItem> rewardItems = new List<RewardItem>();

	/// <summary>
	/// Returns the cached instance, or finds the active scene object by name and runs Awake on it
	/// by hand; logs and returns null when nothing is found.
	/// </summary>
	public static ActivityMain_daysRewardPopup Instance
	{
		get
		{
			string aname = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			if (ActivityMain_daysRewardPopup.instance != null)
			{
				return ActivityMain_daysRewardPopup.instance;
			}
			GameObject gameObject = GameObject.Find("Popup - ActivityMain_daysReward");
			if (gameObject != null)
			{
				ActivityMain_daysRewardPopup.instance = gameObject.GetComponent<ActivityMain_daysRewardPopup>();
				ActivityMain_daysRewardPopup.instance.Awake();
				return ActivityMain_daysRewardPopup.instance;
			}
			DDebug.LogError("----------------------------No reward popup on the scene!");
			return null;
		}
	}

	private void Awake()
	{
		ActivityMain_daysRewardPopup.instance = this;
		base.gameObject.SetActive(false);
		foreach (Transform transform in base.gameObject.transform)
		{
			transform.gameObject.SetActive(true);
		}
		this.panel = base.GetComponent<UIPanel>();
	}

    /// <summary>
    /// The listener exists only while the popup is active, so a collect event fired while it is
    /// hidden does not advance the stored index.
    /// </summary>
    private void OnEnable()
    {
        Evt.Register("rewardItemCollect", SetDaysRewardDay);
    }

    private void OnDisable()
    {
        Evt.Unregister("rewardItemCollect", SetDaysRewardDay);
    }

    public void Show()
	{
		this.OnCreateView();
		base.gameObject.SetActive(true);
		if (this.panel)
		{
			this.panel.alpha = 0f;
			FadeUIPanelTo fadeUIPanelTo = new FadeUIPanelTo(1f, 0.25f);
			Call call = new Call(delegate
			{
				this.OnIntroFinish();
			});
			Sequence seq = new Sequence(new FiniteTimeAction[]
			{
				fadeUIPanelTo,
				call
			});
			Delayed.Call(0.1f, delegate
			{
				seq.Start(base.gameObject);
			}, null);
		}
		else
		{
			this.OnIntroFinish();
		}
	}

	public void OnCreateView()
	{
		this.backButton.gameObject.SetActive(true);
		this.backButton.onClickHandler = delegate
		{
			this.Hide();
		};
		int loginDays = DailyChallengeController.LogindaysCount();
		// Holds the stored index here, which the loop may advance in memory; it is saved only when
		// SetDaysRewardDay runs.
		this.curDaysRewardDay = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(ActivityMain_daysRewardPopup.DAYS_REWARD_DAY, 0);
		int slotIndex = 0;
		using (List<RewardItem>.Enumerator enumerator = this.rewardItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RewardItem current = enumerator.Current;
				RewardSlotDay rewardSlotDay = this.rewards[slotIndex];
				bool collected = this.curDaysRewardDay > slotIndex;
				// Example: with a stored index of 1 and a login count of 2, slot 0 is collected,
				// and slot 1 is collectable only if its day is 2; any other slot is in the next
				// state.
				bool collectNow = this.curDaysRewardDay == slotIndex && loginDays == rewardSlotDay.day;
				bool isNextState = !collected && !collectNow;
				current.SetValueAndState(rewardSlotDay.reward, collected, collectNow, isNextState);
				slotIndex++;
				// Moves the in-memory index past the collectable slot, so SetDaysRewardDay stores
				// the value that marks this slot collected.
				if (collectNow)
				{
					this.curDaysRewardDay = slotIndex;
				}
			}
		}
	}

	public override void Hide()
	{
		if (this.panel)
		{
			this.panel.alpha = 1f;
			FadeUIPanelTo fadeUIPanelTo = new FadeUIPanelTo(0f, 0.25f);
			Call call = new Call(delegate
			{
				base.gameObject.SetActive(false);
				this.OnOutroFinish();
			});
			Sequence sequence = new Sequence(new FiniteTimeAction[]
			{
				fadeUIPanelTo,
				call
			});
			sequence.Start(base.gameObject);
		}
		else
		{
			base.gameObject.SetActive(false);
			this.OnOutroFinish();
		}
		ActivitiesMainPopup.Instance.Show();
	}

	/// <summary>
	/// Runs on rewardItemCollect. It saves the index advanced by the last OnCreateView and rebuilds
	/// the view, which re-reads that saved value. The checks below use the index after the rebuild,
	/// which can have advanced again; values 1, 2 and 3 send events 42, 43 and 44, and other values
	/// send none.
	/// </summary>
	private void SetDaysRewardDay()
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(ActivityMain_daysRewardPopup.DAYS_REWARD_DAY, this.curDaysRewardDay);
		this.OnCreateView();
        if (curDaysRewardDay == 1)
        {
            GameEventCollection.EventSend_Count(42);
        }
        else if (curDaysRewardDay == 2)
        {
            GameEventCollection.EventSend_Count(43);
        }
        else if (curDaysRewardDay == 3)
        {
            GameEventCollection.EventSend_Count(44);
        }
	}
}
