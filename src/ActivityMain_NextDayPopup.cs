/*
 * Shows the reward for logging in on a second day. OnCreateView compares the login-day count with
 * the stored next_day_login_reward flag to turn on one of the tomorrow, collect and collected
 * buttons, and passes the same states to each reward item. A collect click stores the flag,
 * collects every item, sends a count event and hides. Hide fades out and reopens
 * ActivitiesMainPopup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class ActivityMain_NextDayPopup : AbstractPopup
{
	public const string NEXT_DAY_LOGIN_STATE = "next_day_login_state";

	public UIButtonDelegate backButton;

	public UIButtonDelegate collectButton;

	public GameObject collectedButton;

	public GameObject collectTomorrowButton;
	
	private UIPanel panel;

	private static ActivityMain_NextDayPopup instance;

	[SerializeField]
	public List<RewardSlot> rewards = new List<RewardSlot>();

	public List<RewardItem> rewardItems = new List<RewardItem>();

	/// <summary>
	/// Returns the cached instance, or finds the active scene object by name and runs Awake on it
	/// by hand; logs and returns null when nothing is found.
	/// </summary>
	public static ActivityMain_NextDayPopup Instance
	{
		get
		{
			string aname = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			if (ActivityMain_NextDayPopup.instance != null)
			{
				return ActivityMain_NextDayPopup.instance;
			}
			GameObject gameObject = GameObject.Find("Popup - ActivityMain_NextDay");
			if (gameObject != null)
			{
				ActivityMain_NextDayPopup.instance = gameObject.GetComponent<ActivityMain_NextDayPopup>();
				ActivityMain_NextDayPopup.instance.Awake();
				return ActivityMain_NextDayPopup.instance;
			}
			DDebug.LogError("----------------------------No reward popup on the scene!");
			return null;
		}
	}

	/// <summary>
	/// Hides the root and activates its direct children, so a later Show only needs to activate the
	/// root.
	/// </summary>
	private void Awake()
	{
		ActivityMain_NextDayPopup.instance = this;
		base.gameObject.SetActive(false);
		foreach (Transform transform in base.gameObject.transform)
		{
			transform.gameObject.SetActive(true);
		}
		this.panel = base.GetComponent<UIPanel>();
	}

	/// <summary>
	/// Fills the view, then fades alpha from 0 to 1 over 0.25 s after a 0.1 s delay; without a
	/// panel, OnIntroFinish runs at once.
	/// </summary>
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
		bool rewardClaimed = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("next_day_login_reward", false);
		// A login-day count of 1 or less shows only the tomorrow button. For example, a count of 2
		// shows collect while next_day_login_reward is unset, and collected once it is set.
		bool showTomorrow = DailyChallengeController.LogindaysCount() <= 1;
		bool showCollected = !showTomorrow && rewardClaimed;
		bool showCollect = !showTomorrow && !rewardClaimed;
		this.collectTomorrowButton.SetActive(showTomorrow);
		this.collectButton.gameObject.SetActive(showCollect);
		this.collectedButton.SetActive(showCollected);
		int slotIndex = 0;
		using (List<RewardItem>.Enumerator enumerator = this.rewardItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RewardItem current = enumerator.Current;
				// Slots are matched to items by position, so rewards must be at least as long as
				// rewardItems.
				RewardSlot rs = this.rewards[slotIndex];
				current.SetValueAndState(rs, showCollected, showCollect, showTomorrow);
				slotIndex++;
			}
		}
		this.collectButton.onClickHandler = delegate
		{
			// The flag is stored before the items are collected, so the reward cannot be shown as
			// collectable again.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("next_day_login_reward", true);
			using (List<RewardItem>.Enumerator itemEnumerator = this.rewardItems.GetEnumerator())
			{
				while (itemEnumerator.MoveNext())
				{
					RewardItem item = itemEnumerator.Current;
					item.Collect();
				}
			}

            // Sends count event 36 once per click, before the popup hides.
            GameEventCollection.EventSend_Count(36);
			this.Hide();
		};
	}

	/// <summary>
	/// Fades out over 0.25 s, then deactivates and calls OnOutroFinish; ActivitiesMainPopup is
	/// shown without waiting for the fade.
	/// </summary>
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
}
