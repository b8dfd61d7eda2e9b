/*
 * Decides whether the daily reward popup opens and which day it offers, by comparing server time
 * with the last collection timestamp and the saved next day in ObscuredPrefs. A check caches the
 * new timestamp and next day in static fields. UpdateDailyReward writes them only after a reward
 * is collected, so it needs a check to have set the state first.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public static class DailyRewardController
{
	public enum DailyRewardState
	{
		NONE,
		FIRST_ENTRY,
		NEW_DAY_PASSED,
		TOO_LONG_ABSENCE,
		DAY_NOT_PASSED_YET
	}

	public const string DAILY_REWARD_DAY = "daily_reward_day";

	public const string DAILY_REWARD_LAST_TIMESTAMP = "daily_reward_last_timestamp";

	public const int DAYS_ALL_COUNT = 15;

	public const int DAYS_SET_COUNT = 5;

	/// <summary>
	/// Timestamp and next day held between the check and UpdateDailyReward; nothing is saved if no
	/// reward is collected.
	/// </summary>
	private static long _timeToCache;

	private static int _dayToCache;

	public static DailyRewardState _state;

	public static bool closeToMainActivity;

	public static bool ShowDailyRewardPopupIfNeeded()
	{
		if (!TutorialManager.TutorialPassed() && UnityHelpers.MonoSingleton<TutorialManager>.instance.skipDailyReward)
		{
			return false;
		}
		int savedDay = ObscuredPrefs.GetInt("daily_reward_day", 0);
		// Once a day has been saved, no check runs until server time is synced.
		if (!DailyChallengeController.isSync && savedDay > 0)
		{
			return false;
		}
		long lastTimestamp = ObscuredPrefs.GetLong("daily_reward_last_timestamp", 0L);
		if (lastTimestamp == 0L)
		{
			_state = DailyRewardState.FIRST_ENTRY;
			_timeToCache = DailyChallengeController.serverTime;
			// The saved value is the day to offer on the next new day: a first entry with 0 saved
			// shows day 1 and caches 2.
			_dayToCache = savedDay + 2;
			DailyRewardPopup.Instance.Show(savedDay + 1, DailyRewardState.NEW_DAY_PASSED);
			return true;
		}
		DateTime lastDate = GetTimeStamp.UnixTimeStampToDateTime(lastTimestamp);
		DateTime serverDate = GetTimeStamp.UnixTimeStampToDateTime(DailyChallengeController.serverTime);
		long daysPassed;
		if (lastDate.Year == serverDate.Year)
		{
			daysPassed = serverDate.DayOfYear - lastDate.DayOfYear;
		}
		else
		{
			// Across a year boundary, only a one-day step is recognised, by comparing day-of-year
			// after adding a day; anything else counts as 2, which is a long absence.
			daysPassed = ((!(lastDate.AddDays(1.0).DayOfYear == serverDate.DayOfYear)) ? 2 : 1);
		}
		long dayDifference = daysPassed;
		if (dayDifference == 1)
		{
			_state = DailyRewardState.NEW_DAY_PASSED;
			_timeToCache = DailyChallengeController.serverTime;
			_dayToCache = savedDay + 1;
			DailyRewardPopup.Instance.Show(savedDay);
			return true;
		}
		if (dayDifference > 1)
		{
			_state = DailyRewardState.TOO_LONG_ABSENCE;
			_timeToCache = DailyChallengeController.serverTime;
			_dayToCache = 2;
			DailyRewardPopup.Instance.Show(1);
			return true;
		}
		return false;
	}

	public static void MainActivity_DailyRewardPopup()
	{
		closeToMainActivity = true;
		if (!ShowDailyRewardPopupIfNeeded())
		{
			int value = ObscuredPrefs.GetInt("daily_reward_day", 0);
			_state = DailyRewardState.DAY_NOT_PASSED_YET;
			DailyRewardPopup.Instance.Show(value, _state);
		}
	}

	public static void UpdateDailyReward()
	{
		if (_state == DailyRewardState.NONE)
		{
			throw new Exception("State should be set. Something is wrong!");
		}
		ObscuredPrefs.SetLong("daily_reward_last_timestamp", _timeToCache);
		ObscuredPrefs.SetInt("daily_reward_day", _dayToCache);
		ObscuredPrefs.Save();
		// Collecting days 1 to 5 sends a separate count event for each day; later days send none.
		if (_dayToCache == 2)
		{
			GameEventCollection.EventSend_Count(37);
		}
		else if (_dayToCache == 3)
		{
			GameEventCollection.EventSend_Count(38);
		}
		else if (_dayToCache == 4)
		{
			GameEventCollection.EventSend_Count(39);
		}
		else if (_dayToCache == 5)
		{
			GameEventCollection.EventSend_Count(40);
		}
		else if (_dayToCache == 6)
		{
			GameEventCollection.EventSend_Count(41);
		}
	}
}
