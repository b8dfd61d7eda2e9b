/*
 * Shows the first-purchase gift in one of three states taken from two stored flags: pay_flag marks
 * that a purchase was made, and first_pay_gift marks that the gift was claimed. OnCreateView turns
 * on one of the tomorrow, collect and collected buttons and passes the same three states to each
 * reward item. A collect click stores the claim, collects each item and hides the popup. Hide
 * fades out and reopens ActivitiesMainPopup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class ActivityMain_FirstPayGiftPopup : AbstractPopup
{
	public const string NEXT_DAY_LOGIN_STATE = "next_day_login_state";

	public UIButtonDelegate backButton;

	public UIButtonDelegate collectButton;

	public GameObject collectedButton;

	public GameObject collectTomorrowButton;
	
	private UIPanel panel;

	private static ActivityMain_FirstPayGiftPopup instance;

	[SerializeField]
	public List<RewardSlot> rewards = new List<RewardSlot>();

	public List<RewardItem> rewardItems = new List<RewardItem>();

	/// <summary>
	/// Returns the cached instance, or finds the active scene object by name and runs Awake on it
	/// by hand; logs and returns null when nothing is found.
	/// </summary>
	public static ActivityMain_FirstPayGiftPopup Instance
	{
		get
		{
			string aname = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			if (ActivityMain_FirstPayGiftPopup.instance != null)
			{
				return ActivityMain_FirstPayGiftPopup.instance;
			}
			GameObject gameObject = GameObject.Find("Popup - FirstPayGiftPopup");
			if (gameObject != null)
			{
				ActivityMain_FirstPayGiftPopup.instance = gameObject.GetComponent<ActivityMain_FirstPayGiftPopup>();
				ActivityMain_FirstPayGiftPopup.instance.Awake();
				return ActivityMain_FirstPayGiftPopup.instance;
			}
			DDebug.LogError("----------------------------No reward popup on the scene!");
			return null;
		}
	}

	/// <summary>
	/// Hides the root and activates its direct children, so activating the root later shows
	/// everything.
	/// </summary>
	private void Awake()
	{
		ActivityMain_FirstPayGiftPopup.instance = this;
		base.gameObject.SetActive(false);
		foreach (Transform transform in base.gameObject.transform)
		{
			transform.gameObject.SetActive(true);
		}
		this.panel = base.GetComponent<UIPanel>();
	}

	/// <summary>
	/// Fills the view, then fades alpha from 0 to 1 over 0.25 s after a 0.1 s delay, calling
	/// OnIntroFinish at the end.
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
		bool @bool = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("pay_flag", false);
		bool bool2 = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("first_pay_gift", false);
		// Exactly one state is true. pay_flag false gives tomorrow; pay_flag true with
		// first_pay_gift false gives collect; both true gives collected.
		bool flag = !@bool;
		bool flag2 = !flag && bool2;
		bool flag3 = !flag && !bool2;
		this.collectTomorrowButton.SetActive(flag);
		this.collectButton.gameObject.SetActive(flag3);
		this.collectedButton.SetActive(flag2);
		int num = 0;
		using (List<RewardItem>.Enumerator enumerator = this.rewardItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RewardItem current = enumerator.Current;
				// Slots are matched to items by position, so rewards must be at least as long as
				// rewardItems.
				RewardSlot rs = this.rewards[num];
				current.SetValueAndState(rs, flag2, flag3, flag);
				num++;
			}
		}
		this.collectButton.onClickHandler = delegate
		{
			// The claim is stored before the items are collected, so reopening shows collected; no
			// purchase is made here.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("first_pay_gift", true);
			using (List<RewardItem>.Enumerator enumerator2 = this.rewardItems.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					RewardItem current2 = enumerator2.Current;
					current2.Collect();
				}
			}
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
