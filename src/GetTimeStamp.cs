using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityHelpers;
using UnityEngine;

public class GetTimeStamp : UnityHelpers.MonoSingleton<GetTimeStamp>
{
	public static String configPath = "GetTimeStampConfig";

	private bool isSynnchronized = false;
	private bool synchronizeInProgress = false;
	private DateTime timeStamp = DateTime.Now;
	private DateTime localTimeStamp = DateTime.Now;
	private GetTimeStampConfig config;

	public bool IsSync
	{
		get
		{
			return isSynnchronized;
		}
	}

	public DateTime TimeStamp
	{
		get
		{
			return timeStamp;
		}
	}

	public DateTime Now
	{
		get
		{
			// Example: the server reported 12:00:00 when the local clock read 09:00:00, so at
			// local 09:00:30 Now gives 12:00:30.
			return isSynnchronized ? timeStamp.Add(DateTime.Now.Subtract(localTimeStamp)) : timeStamp;
		}
	}

	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
	{
		// Unix timestamp is seconds past epoch
		DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
		return dtDateTime;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public void Refresh()
	{
		// Skipping while a request is pending keeps the clock from resetting to local time while a
		// reply is still expected.
		if (synchronizeInProgress)
			return;

		SyncLocalTime();
		SyncServerTime();
	}

	public static void SaveTimeStampForKey(DateTime timeStamp, string key)
	{
		ObscuredPrefs.SetString("_ts_" + key, timeStamp.ToBinary().ToString());
		ObscuredPrefs.Save();
	}

	public static DateTime GetTimeStampForKey(string key)
	{
		string str = ObscuredPrefs.GetString("_ts_" + key, string.Empty);
		// A missing key yields default(DateTime), midnight of year 1.
		return string.IsNullOrEmpty(str) ? new DateTime() : DateTime.FromBinary(long.Parse(str));
	}

	public static DateTime Floor(DateTime dateTime, TimeSpan interval)
	{
		return dateTime.AddTicks(-(dateTime.Ticks % interval.Ticks));
	}

	public static DateTime Ceiling(DateTime dateTime, TimeSpan interval)
	{
		// A time already on a boundary still moves up a whole interval: 10:05 ceiled to 5 minutes
		// gives 10:10.
		return dateTime.AddTicks(interval.Ticks - (dateTime.Ticks % interval.Ticks));
	}

	public static DateTime Round(DateTime dateTime, TimeSpan interval)
	{
		var halfIntervalTicks = ((interval.Ticks + 1) >> 1);
		// Shifting by half an interval before taking the remainder rounds to the nearest boundary.
		// With 5 minutes, 10:07 gives 10:05 and 10:08 gives 10:10, and an exact half rounds up.
		return dateTime.AddTicks(halfIntervalTicks - ((dateTime.Ticks + halfIntervalTicks) % interval.Ticks));
	}

	public override void Init()
	{
		// The config must load before Refresh, because SyncServerTime reads config.url.
		config = Resources.Load(configPath) as GetTimeStampConfig;
		Refresh();
		DontDestroyOnLoad(gameObject);
	}

	void OnApplicationPause(bool pause)
	{
		Refresh();
	}

	private void SyncLocalTime()
	{
		timeStamp = System.DateTime.Now;
		localTimeStamp = System.DateTime.Now;
		isSynnchronized = false;
	}

	private void SyncServerTime()
	{
		if (!isSynnchronized && !synchronizeInProgress)
		{
			synchronizeInProgress = true;
			GET(config.url);
		}
	}

	private void HandleServerTimeStamp(DateTime newTimeStamp, long unixTimeStampL)
	{
		synchronizeInProgress = false;
		timeStamp = newTimeStamp;
		localTimeStamp = System.DateTime.Now;
		isSynnchronized = true;

		//	save to refresh buttom of daily challenge
		DailyChallengeController.set_serverTimestamp = unixTimeStampL;
		Evt.Dispatch("timeStampSync");
	}

	private void GET(string url)
	{
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www));
	}

	private IEnumerator WaitForRequest(WWW www)
	{
		yield return www;
		if (www.error == null)
		{
			Loom.QueueOnMainThread(() =>
			{
				try
				{
					double unixTimeStamp = double.Parse(www.text);
					long unixTimeStampL = long.Parse(www.text);
					HandleServerTimeStamp(UnixTimeStampToDateTime(unixTimeStamp), unixTimeStampL);
				}
				catch (System.Exception e)
				{
					DDebug.LogError("Can't parse server timer. Error message: " + e.ToString() + " This is what came from server: \"" + www.text + "\"");
					//	try again	
					UnityHelpers.Delayed.Call(5f, RefreshOnFail);
				}
			});
		}
		else
		{
			Loom.QueueOnMainThread(() =>
			{
				DDebug.LogWarning("WWW Error GetTimeStamp(): " + www.error);
				//	try again
				UnityHelpers.Delayed.Call(5f, RefreshOnFail);
			});
		}
	}

	/// <summary>
	/// Clears the in-progress flag that the failed request left set; otherwise Refresh would keep
	/// returning early.
	/// </summary>
	private void RefreshOnFail()
	{
		synchronizeInProgress = false;
		Refresh();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
}
