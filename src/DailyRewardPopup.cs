/*
 * Shows the daily reward popup as a row of DailyRewardField slots for one set of rewards, marking
 * each slot as collected, collectable now or collectable tomorrow from the day number. It is
 * reached through a static Instance found by scene object name, fades its UIPanel in and out, and
 * sends shown and closed events. Hide returns to the activities popup when the controller asked
 * for that.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;

public class DailyRewardPopup : AbstractPopup
{
	public struct Event
	{
		public const string POPUP_SHOWED = "DailyRewardPopup.POPUP_SHOWED";

		public const string POPUP_HIDDEN = "DailyRewardPopup.POPUP_CLOSED";
	}

	private UIPanel panel;

	[SerializeField]
	public RewardSlot defaultItem;

	[SerializeField]
	private GameObject clickableOverlay;

	private static DailyRewardPopup instance = null;

	public List<DailyRewardField> fields = new List<DailyRewardField>();

	public List<RewardSlotSet> rewardSlotList = new List<RewardSlotSet>();

	public AudioClip pickMoneyAC;

	public AudioClip pickWeaponAC;

	public static DailyRewardPopup Instance
	{
		get
		{
			if (instance != null)
			{
				return instance;
			}
			GameObject gameObject = GameObject.Find("Popup - Daily reward");
			if (gameObject != null)
			{
				instance = gameObject.GetComponent<DailyRewardPopup>();
				// Awake is called directly so the instance is registered, the root hidden and the
				// panel cached before Show uses them.
				instance.Awake();
				return instance;
			}
			DDebug.LogError("----------------------------No reward popup on the scene!", LogTags.DEVELOPER);
			return null;
		}
	}

	private void Awake()
	{
		instance = this;
		base.gameObject.SetActive(false);
		// Direct children are switched on while the root is off, so they all appear whenever the
		// root is activated.
		foreach (Transform item in base.gameObject.transform)
		{
			item.gameObject.SetActive(true);
		}
		panel = GetComponent<UIPanel>();
	}

	public void Show(int day, DailyRewardController.DailyRewardState dailyState = DailyRewardController.DailyRewardState.NEW_DAY_PASSED)
	{
		if (day != 0 && Show(false, day))
		{
			// Days run in sets of five: day 7 gives set 1 and position 2; days past the last set
			// reuse the last set.
			int setIndex = (day - 1) / 5;
			day -= setIndex * 5;
			if (setIndex >= rewardSlotList.Count)
			{
				setIndex = rewardSlotList.Count - 1;
			}
			RewardSlotSet rewardSlotSet = rewardSlotList[setIndex];
			int slotIndex = 0;
			foreach (DailyRewardField field in fields)
			{
				// Each set must hold at least as many rewards as there are fields.
				RewardSlot rewardSlot = rewardSlotSet.rewards[slotIndex];
				if ((rewardSlot.type == RewardType.GLOCK || rewardSlot.type == RewardType.DESERT_EAGLE) && PersistentDataAccessors.ItemIsBought(rewardSlot.item))
				{
					// A weapon already bought is swapped for the default reward and uses the money
					// sound; currency slots keep their previous clip.
					field.assignAudioClipOnCollect(pickMoneyAC);
					rewardSlot = defaultItem;
				}
				else if (rewardSlot.type == RewardType.GLOCK || rewardSlot.type == RewardType.DESERT_EAGLE)
				{
					field.assignAudioClipOnCollect(pickWeaponAC);
				}
				// When the day is not over, the shown day's slot (the saved day within its set)
				// shows "collect tomorrow" instead of a button.
				if (slotIndex + 1 == day && dailyState == DailyRewardController.DailyRewardState.DAY_NOT_PASSED_YET)
				{
					field.SetValueAndState(rewardSlot, false, false, true);
				}
				else
				{
					// For day 2, slot 1 is collected, slot 2 is collectable now, slot 3 is marked
					// for tomorrow and the rest are plain.
					field.SetValueAndState(rewardSlot, slotIndex + 1 < day, slotIndex + 1 == day, slotIndex == day);
				}
				slotIndex++;
			}
			clickableOverlay.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				foreach (DailyRewardField field2 in fields)
				{
					field2.Collect();
				}
				// When the day is not over no field collects, so the overlay has to hide the popup
				// itself.
				if (DailyRewardController._state == DailyRewardController.DailyRewardState.DAY_NOT_PASSED_YET)
				{
					Hide();
				}
			};
			base.gameObject.SetActive(true);
			if ((bool)panel)
			{
				UnityHelpers.FadeUIPanelTo pTo = new UnityHelpers.FadeUIPanelTo(1f, 0.25f);
				UnityHelpers.Call call = new UnityHelpers.Call(delegate
				{
					OnIntroFinish();
				});
				UnityHelpers.Sequence seq = new UnityHelpers.Sequence(pTo, call);
				// Alpha starts at 0, and the 0.25 s fade to full starts after 0.5 s; the shown
				// event is sent only when a panel exists.
				panel.alpha = 0f;
				UnityHelpers.Delayed.Call(0.5f, delegate
				{
					seq.Start(base.gameObject);
				});
				Evt.Dispatch("DailyRewardPopup.POPUP_SHOWED");
			}
			else
			{
				OnIntroFinish();
			}
		}
	}

	public override void Hide()
	{
		if (DailyRewardController.closeToMainActivity)
		{
			ActivitiesMainPopup.Instance.Show();
		}
		DailyRewardController.closeToMainActivity = false;
		if ((bool)panel)
		{
			panel.alpha = 1f;
			UnityHelpers.FadeUIPanelTo pTo = new UnityHelpers.FadeUIPanelTo(0f, 0.25f);
			UnityHelpers.Call call = new UnityHelpers.Call(delegate
			{
				base.gameObject.SetActive(false);
				Evt.Dispatch("DailyRewardPopup.POPUP_CLOSED");
				OnOutroFinish();
			});
			UnityHelpers.Sequence sequence = new UnityHelpers.Sequence(pTo, call);
			sequence.Start(base.gameObject);
		}
		else
		{
			base.gameObject.SetActive(false);
			Evt.Dispatch("DailyRewardPopup.POPUP_CLOSED");
			OnOutroFinish();
		}
	}

	protected override void ShowDequeuedPopup(object[] showParams)
	{
		if (showParams != null && showParams.Length == 1)
		{
			Show((int)showParams[0]);
		}
	}
}
