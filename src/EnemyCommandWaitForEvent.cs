/*
 * Makes an enemy command finish once the event named eventName has fired eventCount times after
 * StartCommand. StartCommand resets the counter and registers HandleEvent. HandleEvent counts each
 * dispatch, and on reaching the target it unregisters and sets isDone. FixedUpdate is left empty
 * because completion comes only from events.
 */
using UnityEngine;
using System;
using UnityHelpers;

[Serializable]
public class EnemyCommandWaitForEvent : EnemyCommand
{
	public string eventName = "";	
	public int eventCount = 1;
	
	private int eventCounter;
	
	public static string CommandName()
    {
        return "WaitForEvent";
    }

	public override bool cloneable
	{
		get
		{
			return true;
		}
	}
	
	/// <summary>
	/// Copies the two settings onto the clone and marks it. eventCounter is not copied, because
	/// StartCommand zeroes it.
	/// </summary>
	protected override EnemyCommand InitClone(EnemyCommand other)
	{
		(other as EnemyCommandWaitForEvent).clone = true;
		(other as EnemyCommandWaitForEvent).eventCount = eventCount;
		(other as EnemyCommandWaitForEvent).eventName = eventName;
		return other;
	}

	public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);
		
		eventCounter = 0;
		EvtBase<EvtDelegate>.Register(eventName, HandleEvent);
	}
	
	private void HandleEvent()
	{
		eventCounter++;
		// With eventCount 3, the third dispatch finishes the command; an eventCount of 0 or 1
		// finishes on the first.
		if (eventCounter >= eventCount)
		{
			EvtBase<EvtDelegate>.Unregister(eventName, HandleEvent);
			isDone = true;
		}
	}

	public override void FixedUpdate()
	{
		// Do nothing.
	}

	protected void OnDestroy()
	{
		// This also removes the handler when the object is destroyed before the count is reached.
		EvtBase<EvtDelegate>.Unregister(eventName, HandleEvent);
	}
}
