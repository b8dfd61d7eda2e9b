/*
 * Makes an enemy command finish after "EndWaveEvent" has been dispatched waitForAsManyWavesAs
 * times following StartCommand. It works like the event-count command: StartCommand zeroes
 * wavesCounter and registers HandleEndWaveEvent. The handler counts each dispatch, then
 * unregisters and sets isDone on reaching the target. FixedUpdate is empty.
 */
using UnityEngine;
using System;

[Serializable]
public class EnemyCommandWaitForWave : EnemyCommand
{
	public int waitForAsManyWavesAs = 1;
	
	private int wavesCounter = 0;
	
	public static string CommandName()
    {
        return "WaitForWave";
    }

    public override bool cloneable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Only waitForAsManyWavesAs is copied. wavesCounter starts again at zero in StartCommand.
    /// </summary>
    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        (other as EnemyCommandWaitForWave).clone = true;
        (other as EnemyCommandWaitForWave).waitForAsManyWavesAs = waitForAsManyWavesAs;
        return other;
    }

	public override void StartCommand(Enemy enemy)
	{
		base.StartCommand(enemy);
		
		// The counter is zeroed before registering, so a command started again counts its waves
		// from scratch.
		wavesCounter = 0;
		EvtBase<EvtDelegate>.Register("EndWaveEvent", HandleEndWaveEvent);
	}
	
	private void HandleEndWaveEvent()
	{
		wavesCounter++;
		// With waitForAsManyWavesAs 2, the second end-of-wave dispatch finishes the command; a
		// value of 0 or 1 finishes on the first.
		if (wavesCounter >= waitForAsManyWavesAs)
		{
			EvtBase<EvtDelegate>.Unregister("EndWaveEvent", HandleEndWaveEvent);
			isDone = true;
		}
	}

	public override void FixedUpdate()
	{
		// Do nothing.
	}

	protected void OnDestroy()
	{
		EvtBase<EvtDelegate>.Unregister("EndWaveEvent", HandleEndWaveEvent);
	}
}
