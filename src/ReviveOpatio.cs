/*
 * Runs the revive screen's paid revive and its two rewarded-video offers, one granting a revive
 * and one a random gear item. Each enable counts another showing in ObscuredPrefs and resets the
 * daily grant counters once a new server day has begun. It shows each video button only when
 * enough showings have passed and its daily cap is not reached. The watchAd and purchase callbacks
 * then update the counters, stamp the time and close the revive screen through
 * UIManager.HideRevive, passing 1 on the revive and purchase success paths and 0 otherwise.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using JsonFx.Json;
using System;
using UnityHelpers;

public class ReviveOpatio : MonoBehaviour {
	public const string ADVERT_GET_ITEM_COUNT = "ADVERT_GET_ITEM_COUNT";
	public const string ADVERT_REVIVE_COUNT = "ADVERT_REVIVE_COUNT";
	public const string ADVERT_GET_ITEM_DAILY_COUNT = "ADVERT_GET_ITEM_DAILY_COUNT";
	public const string ADVERT_REVIVE_DAILY_COUNT = "ADVERT_REVIVE_DAILY_COUNT";
	public const string ADVERT_MISSION_REVIVE_LAST_TIME = "ADVERT_MISSION_REVIVE_LAST_TIME";
	PMProductInfo m_productInfo;

	public GameObject advertGetItemBtn;
	public GameObject advertReviveBtn;

	public ConfirmMonit popup;

	public GearItem[] itemTypes;

	/// <summary>
	/// Keeps the last product whose tab is revive; OnClick buys it by item name.
	/// </summary>
	void Start () {
		foreach (var product in PMPurchaseController.Instance.curProducts) {
			if (product.tabType == PMPurchaseController.TabType.revive) {
				m_productInfo = product;
			}
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable() {
		// With ads off, both video buttons stay hidden and no counter changes.
		if (!AndroidInfo.showAdFlag) {
			advertGetItemBtn.SetActive (false);
			advertReviveBtn.SetActive (false);
			return;
		}

		ResetCount ();

		// Showing counters rise on every enable and drop to 0 only when that offer is granted.
		int adReviveCount = ObscuredPrefs.GetInt (ADVERT_REVIVE_COUNT, 0) + 1;
		int adGetItemCount = ObscuredPrefs.GetInt (ADVERT_GET_ITEM_COUNT, 0) + 1;

		ObscuredPrefs.SetInt (ADVERT_REVIVE_COUNT, adReviveCount);
		ObscuredPrefs.SetInt (ADVERT_GET_ITEM_COUNT, adGetItemCount);

		int adReviveDailyCount = ObscuredPrefs.GetInt (ADVERT_REVIVE_DAILY_COUNT, 0);
		int adGetItemDailyCount = ObscuredPrefs.GetInt (ADVERT_GET_ITEM_DAILY_COUNT, 0);

		// For example, a stored get-item count of 1 becomes 2, so that button shows unless five
		// items were already granted today; the revive button needs a third showing.
		bool showAdGetItem = (adGetItemCount >= 2 && adGetItemDailyCount < 5);
		bool showAdRevive = (adReviveCount >= 3 && adReviveDailyCount < 5);
		advertGetItemBtn.SetActive (showAdGetItem);
		advertReviveBtn.SetActive (showAdRevive);

		ObscuredPrefs.Save ();

		// A lone visible button is moved to one shared spot and two are placed side by side; with
		// none visible, positions stay as they were.
		if (showAdRevive && !showAdGetItem) {
			advertReviveBtn.transform.localPosition = new Vector3 (71, -325, 0);
		} else if (!showAdRevive && showAdGetItem) {
			advertGetItemBtn.transform.localPosition = new Vector3 (71, -325, 0);
		} else if (showAdRevive && showAdGetItem) {
			advertGetItemBtn.transform.localPosition = new Vector3 (-105, -325, 0);
			advertReviveBtn.transform.localPosition = new Vector3 (239, -325, 0);
		}

		advertReviveBtn.SafeComponent<UIButtonDelegate>().onClickHandler = delegate {
			UIManager.Instance.stopTimer();
			// Without a server sync the video is not requested, and the no-internet popup closes
			// the revive screen instead.
			if( DailyChallengeController.isSync ) {
				PurchaseAndroid.getInstance().watchAd("4", OnAdvertReviveGranted, OnAdverReviveFail);
			}
			else
			{
				OnNoInternet("");
			}

		};

		advertGetItemBtn.SafeComponent<UIButtonDelegate>().onClickHandler = delegate {
			UIManager.Instance.stopTimer();
			if( DailyChallengeController.isSync ) {
				PurchaseAndroid.getInstance().watchAd("4", OnAdvertGetItemGranted, OnAdvertGetItemFail);
			}
			else
			{
				OnNoInternet("");
			}
		};
	}

	void OnClick() {
		Debug.Log("ReviveOpati OnClick o");
		UIManager.Instance.stopTimer();
		PurchaseAndroid.getInstance().purchase(m_productInfo.itemName, purcahseSuc, purchaseFailed);
	}
	public void purcahseSuc(string index) {
		Debug.Log("ReviveOpati OnClick purcahseSuc");
		UIManager.Instance.HideRevive(1);
		BoostItemDisplay.getInstance().addThressItems ();
		GameEventCollection.EventSend_level (32, MonoSingleton<ChallengeBalance>.instance.currentMission.missionIndex.ToString());
	}

	public void purchaseFailed(string index) {
		Debug.Log("ReviveOpati OnClick purchaseFailed");
		UIManager.Instance.HideRevive(0);
	}

	void OnAdvertGetItemGranted(string param) {
		// Random.Range with ints excludes the upper bound, so id is always a valid index into
		// itemTypes.
		int id = UnityEngine.Random.Range(0, itemTypes.Length);
		PersistentDataAccessors.AddItemFree(itemTypes[id], 1);
		ObscuredPrefs.SetInt (ADVERT_GET_ITEM_COUNT, 0);
		int itemDailyCount = ObscuredPrefs.GetInt (ADVERT_GET_ITEM_DAILY_COUNT, 0) + 1;
		ObscuredPrefs.SetInt (ADVERT_GET_ITEM_DAILY_COUNT, itemDailyCount);
		SaveWatchAdTime ();

		UIManager.Instance.HideRevive(0);
		popup.Show(Localization.Get("videoadgetitemheader"), string.Format(Localization.Get ("videoadgetitemtext"), itemTypes[id].gearName));
		ObscuredPrefs.Save ();
	}

	void OnAdvertGetItemFail(string param) {
		UIManager.Instance.HideRevive(0);
		popup.Show(Localization.Get("videoadgetitemheader"), Localization.Get("videoadgetitemfail"));
	}

	void OnAdvertReviveGranted(string param) {
		ObscuredPrefs.SetInt (ADVERT_REVIVE_COUNT, 0);
		int reviveDailyCount = ObscuredPrefs.GetInt (ADVERT_REVIVE_DAILY_COUNT, 0) + 1;
		ObscuredPrefs.SetInt (ADVERT_REVIVE_DAILY_COUNT, reviveDailyCount);
		SaveWatchAdTime ();
		UIManager.Instance.HideRevive(1);
		ObscuredPrefs.Save ();
	}

	void OnAdverReviveFail(string param) {
		UIManager.Instance.HideRevive(0);
		popup.Show(Localization.Get("videoadreviveheader"), Localization.Get("videoadrevivefail"));
	}

	void OnNoInternet(string param) {
		UIManager.Instance.HideRevive(0);
		popup.Show(Localization.Get("popupNoInternetHeader"), Localization.Get("popupNoInternetDsc"));
	}
		
	/// <summary>
	/// Uses server time when synced, else local time; ResetCount compares this stamp against server
	/// time.
	/// </summary>
	void SaveWatchAdTime () {
		if (DailyChallengeController.isSync) {
			ObscuredPrefs.SetLong (ADVERT_MISSION_REVIVE_LAST_TIME, DailyChallengeController.serverTime);
		} else {
			ObscuredPrefs.SetLong (ADVERT_MISSION_REVIVE_LAST_TIME, DailyChallengeController.localTime);
		}
	}

	void ResetCount ()
	{
		long longTime = ObscuredPrefs.GetLong (ADVERT_MISSION_REVIVE_LAST_TIME, 0);
		bool reset = false;

		// Daily counters reset only when synced and the stored stamp is missing or falls on an
		// earlier day than server time, such as day 364 of last year, or day 40 against day 41 of
		// the same year; when not synced, they carry over.
		if (DailyChallengeController.isSync) {
			if (longTime == 0) {
				reset = true;
			} else {
				DateTime lastDate = GetTimeStamp.UnixTimeStampToDateTime (longTime);
				DateTime nowDate = GetTimeStamp.UnixTimeStampToDateTime (DailyChallengeController.serverTime);

				if (lastDate.Year < nowDate.Year) {
					reset = true;
				} else if (lastDate.Year == nowDate.Year && lastDate.DayOfYear < nowDate.DayOfYear) {
					reset = true;	
				}
			}	
		}

		if (reset) {
			ObscuredPrefs.SetInt (ADVERT_REVIVE_DAILY_COUNT, 0);
			ObscuredPrefs.SetInt (ADVERT_GET_ITEM_DAILY_COUNT, 0);
		}
	}
}
