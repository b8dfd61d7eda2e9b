/*
 * Shows a countdown to the end of a promotion on a UILabel and then calls an optional handler.
 * SetTimer stores the settings and starts the UpdateTimer coroutine, which refreshes the label
 * every half second in either clock or word form. Disabling or destroying the object stops the
 * coroutine and drops the handler, so it fires only if the countdown finishes while the object
 * stays active.
 */
using System.Collections;
using UnityEngine;

public class PromoTimer : MonoBehaviour
{
	private Coroutine _timerCoroutine;
	private long _promotionStartTime;
	private int _promotionDuration;
	private UILabel _timeDisplay;
	private DisplayMode _displayMode;
	private string _prefix;
	System.Action _onFinishedHandler;
	
	public enum DisplayMode
	{
		digital,
		labeled
	}
    
	public void OnDisable()
	{
		KillTimerCoroutine();
		_onFinishedHandler = null;
	}

	public void OnDestroy()
	{
		KillTimerCoroutine();
		_onFinishedHandler = null;
	}

	
	public void SetTimer(long promotionStartTime, int promotionDuration, UILabel timeDisplay, DisplayMode mode, System.Action onFinished = null, string prefix = "")
	{
		_promotionStartTime = promotionStartTime;
		_promotionDuration = promotionDuration;
		_timeDisplay = timeDisplay;
		_displayMode = mode;
		_onFinishedHandler = onFinished;
		_prefix = prefix;
		_timerCoroutine = StartCoroutine(UpdateTimer());
	}

	public void KillTimer()
	{
		KillTimerCoroutine();
		if(_timeDisplay != null)
			_timeDisplay.text = string.Empty;
	}

	IEnumerator UpdateTimer()
    {
        // StartCoroutine runs this body right away until the first yield, so _timerCoroutine still
        // points to the timer from any earlier SetTimer call. Stopping it here leaves only one
        // countdown running.
        KillTimerCoroutine();
        long timeLeft;
		do
		{
			long currTime = DailyChallengeController.localTime;
			// The end time is the start plus the duration, in the same units as localTime, and the
			// display treats the difference as seconds.
			timeLeft = _promotionStartTime + _promotionDuration - currTime;
			if(timeLeft > 0)
			{
				DisplayTimeLeft(timeLeft);
			}
			else
			{
				DisplayTimeLeft(0);
			}
			// After zero is shown, one more half-second wait passes before the loop ends, so the
			// handler fires about half a second after the label reaches zero.
			yield return new WaitForSeconds(0.5f);
		}
		while(timeLeft > 0);
		
		if(_onFinishedHandler != null)
		{
			_onFinishedHandler();
		}
		_timerCoroutine = null;
	}

	void DisplayTimeLeft(long timeLeftSeconds)
	{
		if(_timeDisplay == null)
			return;
		
		if(_displayMode == DisplayMode.labeled)
		{
			if(timeLeftSeconds / 3600 >= 1)
			{
				// "{00}" is argument index 0 with no padding. For example, 3725 seconds gives 1
				// hour, so the label reads "1h 2min".
				_timeDisplay.text = _prefix + string.Format("{00}", timeLeftSeconds / 3600) + "h " + string.Format("{00}", (timeLeftSeconds / 60) % 60) + "min";
			}
			else
			{
				_timeDisplay.text = _prefix + string.Format("{00}", (timeLeftSeconds / 60) % 60) + "min " + string.Format("{00}", (timeLeftSeconds) % 60) + "s";
			}
		}
		else if(_displayMode == DisplayMode.digital)
		{
			// 3725 seconds shows as "01:02:05". Hours are not wrapped at 24, so 90000 seconds
			// shows as "25:00:00".
			_timeDisplay.text = _prefix + string.Format("{0:00}:{1:00}:{2:00}", timeLeftSeconds / 3600, (timeLeftSeconds / 60) % 60, (timeLeftSeconds) % 60);
		}
	}

	void KillTimerCoroutine()
    {
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }
        _timerCoroutine = null;
    }
}
