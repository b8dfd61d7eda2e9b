using UnityEngine;

/// <summary>
/// A mission goal (main or bonus task of a ChallengeMission). ChallengeBalance resets and enters
/// it when the mission loads, checks IsDone, and exits it when the mission ends. A task that gets
/// done dispatches "ChallengeTaskFinished"; with finishImmediately the mission then ends at once.
/// </summary>
public abstract class Task : ScriptableObject
{
	public bool finishImmediately = false;

	[System.NonSerialized]
	private bool done;

	public virtual void Reset()
	{
		done = false;
	}

	public virtual void OnEnter()
	{
	}

	public virtual void OnExit()
	{
	}

	public virtual bool IsDone()
	{
		return done;
	}

	protected void Finish()
	{
		if (!done)
		{
			done = true;
			Evt.Dispatch("ChallengeTaskFinished");
		}
	}
}
