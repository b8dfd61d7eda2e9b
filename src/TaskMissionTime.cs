using UnityEngine;

/// <summary>
/// Done when the mission has run for time seconds. The clock starts with the mission
/// (challengeStarted) and stops while the game is paused (challengePaused to challengeResumed).
/// </summary>
public class TaskMissionTime : Task
{
	public const string challengeStarted = "TaskMissionTime.challengeStarted";
	public const string challengePaused = "TaskMissionTime.challengePaused";
	public const string challengeResumed = "TaskMissionTime.challengeResumed";

	public float time = 60f;

	[System.NonSerialized]
	private float elapsed;
	[System.NonSerialized]
	private float runningSince = -1f;

	public override void Reset()
	{
		base.Reset();
		elapsed = 0f;
		runningSince = -1f;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		Unregister();
		Evt.Register(challengeStarted, Run);
		Evt.Register(challengeResumed, Run);
		Evt.Register(challengePaused, Stop);
	}

	public override void OnExit()
	{
		Stop();
		Unregister();
		base.OnExit();
	}

	public override bool IsDone()
	{
		float total = elapsed + (runningSince >= 0f ? Time.time - runningSince : 0f);
		return base.IsDone() || total >= time;
	}

	private void Run()
	{
		if (runningSince < 0f)
		{
			runningSince = Time.time;
		}
	}

	private void Stop()
	{
		if (runningSince >= 0f)
		{
			elapsed += Time.time - runningSince;
			runningSince = -1f;
		}
	}

	private void Unregister()
	{
		Evt.Unregister(challengeStarted, Run);
		Evt.Unregister(challengeResumed, Run);
		Evt.Unregister(challengePaused, Stop);
	}
}
