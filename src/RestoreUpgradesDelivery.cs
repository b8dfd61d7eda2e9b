/*
 * On start and on each resume from pause, cancels actions targeting this singleton's object, then
 * restores upgrade delivery times through DailyChallengeController.
 */
using UnityEngine;
using UnityHelpers;

public class RestoreUpgradesDelivery : MonoSingleton<RestoreUpgradesDelivery>
{

	// Use this for initialization
	void Start()
	{
		Reset();
	}

	void OnApplicationPause(bool paused)
	{
		if (!paused) {
			Reset();
		}
	}

	void Reset ()
	{
		ActionManager.AbortTarget (instance.gameObject);
		DailyChallengeController.RestoreUpgradesDeliveryTimes ();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
}
