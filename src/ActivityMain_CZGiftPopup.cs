/*
 * Shows a one-time paid gift. Start picks the store product for the czGift tab, and OnCreateView
 * reads the stored CZ_gift_flag to choose between the collect and collected buttons and fills each
 * reward item from the slot at the same position. A collect click starts a purchase through
 * PurchaseAndroid. On success the flag is set, the items are collected and a confirm panel opens;
 * on failure, or when no product was found, a failure panel opens instead. Hide fades the panel
 * out and reopens ActivitiesMainPopup.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class ActivityMain_CZGiftPopup : AbstractPopup
{
	public UIButtonDelegate backButton;

	public UIButtonDelegate collectButton;

	public GameObject collectedButton;

	public GameObject restoreButton;

	public ConfirmMonit confirmPanel;

	private static ActivityMain_CZGiftPopup instance;

	private PMProductInfo m_productInfo;

	private UIPanel panel;

	[SerializeField]
	public List<RewardSlot> rewards = new List<RewardSlot>();

	public List<RewardItem> rewardItems = new List<RewardItem>();

	/// <summary>
	/// Returns the cached instance, or else finds the scene object by name. GameObject.Find only
	/// returns active objects, so this works only while the popup is active; the manual Awake call
	/// then caches the component and deactivates it. Logs and returns null when nothing is found.
	/// </summary>
	public static ActivityMain_CZGiftPopup Instance
	{
		get
		{
			string aname = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			if (ActivityMain_CZGiftPopup.instance != null)
			{
				return ActivityMain_CZGiftPopup.instance;
			}
			GameObject gameObject = GameObject.Find("Popup - CZGiftPopup");
			if (gameObject != null)
			{
				ActivityMain_CZGiftPopup.instance = gameObject.GetComponent<ActivityMain_CZGiftPopup>();
				ActivityMain_CZGiftPopup.instance.Awake();
				return ActivityMain_CZGiftPopup.instance;
			}
			DDebug.LogError("----------------------------No reward popup on the scene!");
			return null;
		}
	}

	/// <summary>
	/// Deactivates the popup root but activates each direct child, so that a later SetActive(true)
	/// on the root alone is enough to show all the content.
	/// </summary>
	private void Awake()
	{
		ActivityMain_CZGiftPopup.instance = this;
		base.gameObject.SetActive(false);
		foreach (Transform transform in base.gameObject.transform)
		{
			transform.gameObject.SetActive(true);
		}
		this.panel = base.GetComponent<UIPanel>();
	}

	/// <summary>
	/// Keeps the last product in curProducts whose tab is czGift, because the loop does not stop at
	/// the first match. With no match, m_productInfo stays null and a collect click shows the
	/// failure panel.
	/// </summary>
	private void Start()
	{
		foreach (PMProductInfo current in PMPurchaseController.Instance.curProducts)
		{
			if (current.tabType == PMPurchaseController.TabType.czGift)
			{
				this.m_productInfo = current;
			}
		}
	}

	/// <summary>
	/// Builds the view before activating, so the first visible frame is already filled. The panel
	/// starts at alpha 0, waits 0.1 s, fades to 1 over 0.25 s and then calls OnIntroFinish. Without
	/// a UIPanel, OnIntroFinish runs at once.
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
		// Before the gift is bought, only the collect button shows; once CZ_gift_flag is true,
		// only the collected button shows.
		bool @bool = ObscuredPrefs.GetBool("CZ_gift_flag", false);
		this.collectButton.gameObject.SetActive(!@bool);
		this.collectedButton.SetActive(@bool);
		int num = 0;
		using (List<RewardItem>.Enumerator enumerator = this.rewardItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RewardItem current = enumerator.Current;
				// Items are paired with slots by list position, so rewards needs at least as many
				// entries as rewardItems.
				RewardSlot rs = this.rewards[num];
				current.SetValueAndState(rs, @bool, !@bool, false);
				num++;
			}
		}
		// The product is checked when the button is clicked, not when the handler is assigned, so
		// a product set later by Start is still used.
		this.collectButton.onClickHandler = delegate
		{
			if (this.m_productInfo == null)
			{
				this.PurchaseFailed(string.Empty);
				return;
			}
			PurchaseAndroid.getInstance().purchase(this.m_productInfo.itemName,new callFun(this.PurcahseSuccess),new callFun(this.PurchaseFailed));
		};
		if (this.restoreButton)
		{
			this.restoreButton.SetActive(false);
		}
		// The restore button is hidden, but its handler is still wired to restorePurchase with the
		// same success and failure callbacks as a purchase.
		this.restoreButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
		{
			if (this.m_productInfo == null)
			{
				this.PurchaseFailed(string.Empty);
				return;
			}
			PurchaseAndroid.getInstance().restorePurchase(this.m_productInfo.itemName,new callFun(this.PurcahseSuccess),new callFun(this.PurchaseFailed));
		};
	}

	/// <summary>
	/// Fades from alpha 1 to 0 over 0.25 s, then deactivates the popup and calls OnOutroFinish.
	/// ActivitiesMainPopup is shown straight away, while the fade is still running.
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

	public void PurcahseSuccess(string index)
	{
		// The flag is stored before the items are collected, so a reopened popup shows the
		// collected state.
		ObscuredPrefs.SetBool("CZ_gift_flag", true);
		using (List<RewardItem>.Enumerator enumerator = this.rewardItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RewardItem current = enumerator.Current;
				current.Collect();
			}
		}
        
        GameEventCollection.EventSend_Count(45);
		this.Hide();
		// Hide runs before the confirm panel opens. With no product, the message starts with an
		// empty name.
		confirmPanel.Show(Localization.Get("PopupPurchaseSucceedHeader"), (m_productInfo != null ? m_productInfo.name : string.Empty) + " " + Localization.Get("PopupPurchaseSucceedDescription"));
	}

	public void PurchaseFailed(string index)
	{
		// The same localization key fills both the header and the body.
		confirmPanel.Show(Localization.Get("popuppurchasesucceedfailed"), Localization.Get("popuppurchasesucceedfailed"));
	}
}
