/*
 * Counts headshot kills in a row, taken from events, and asks for a basic, good or awesome ribbon.
 * Any kill without a headshot resets the streak.
 */
using UnityEngine;


public class HeadshotRibbons : MonoBehaviour
{
	private const int basicCount = 0;
	private const int goodCount = 5;
	private const int awesomeCount = 10;
	private int ribbonCounter;

	private void Start()
	{
		ribbonCounter = 0;
		
		EvtBase<EvtDelegate>.Register("EnemyHeadshotKill", OnHeadShot);
		EvtBase<EvtDelegate>.Register("EnemyKillWithoutHeadshot", OnNormalKill);
	}

	void OnDestroy()
	{
		EvtBase<EvtDelegate>.Unregister("EnemyHeadshotKill", OnHeadShot);
		EvtBase<EvtDelegate>.Unregister("EnemyKillWithoutHeadshot", OnNormalKill);
	}

	private void OnHeadShot()
	{
		ribbonCounter++;

		// Example: the first four headshots in a row show Basic, the 5th to 9th show Good, and the
		// 10th onward show Awesome.
		if (ribbonCounter >= awesomeCount)
		{
			Evt.Dispatch("ShowHeadshotRibbonAwesome");
		}	else if (ribbonCounter >= goodCount)
		{
			Evt.Dispatch("ShowHeadshotRibbonGood");
		} else
		{
			Evt.Dispatch("ShowHeadshotRibbonBasic");
		}
	}

	private void OnNormalKill()
	{
		ribbonCounter = 0;
	}

}
