/*
 * Enemy balance table: prop_ lists are read through Balance.Get and def_ speeds through
 * GetDefault. The hit getters adjust the entry at `index` by a kill-based step. Min values are
 * multiplied by the step's multiplier. Max values are lowered by the same absolute amount the
 * matching min lost, which keeps the min-to-max gap. For example, startHitMin 0.4, startHitMax 0.8
 * and multiplier 0.5 give a min of 0.2, a loss of 0.2 and a max of 0.6.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BalanceEnemy : Balance 
{
	[SerializeField]
	public List<BalanceProperty> prop_killScore;
	
	[SerializeField]
	public List<BalanceProperty> prop_hp;
	
	[SerializeField]
	public List<BalanceProperty> prop_shotsPerSecond;
	
	[SerializeField]
	public List<BalanceProperty> prop_serieDuration;
	
	[SerializeField]
	public List<BalanceProperty> prop_delayBetweenSeries;
	
	[SerializeField]
	public List<BalanceProperty> prop_accurancy;
	
	[SerializeField]
	public List<BalanceProperty> prop_startDelay;
	
	[SerializeField]
	public List<BalanceProperty> prop_damage;
	
	[SerializeField]
	public List<BalanceProperty> prop_reloadingDuration;
	
	[SerializeField]
	public List<BalanceProperty> prop_bulletVelocityRPG;
	
	[SerializeField]
	public List<BalanceProperty> prop_bulletVelocityGrenade;

	[SerializeField]
	public List<BalanceProperty> prop_velocityWalk;
	
	[SerializeField]
	public List<BalanceProperty> prop_velocityRun;
	
	[SerializeField]
	public List<BalanceProperty> prop_velocityRoll;
	
	[SerializeField]
	public List<BalanceProperty> prop_velocityRunStrafe;
	
	[SerializeField]
	public List<BalanceProperty> prop_startHitMin;
	
	[SerializeField]
	public List<BalanceProperty> prop_startHitMax;
	
	[SerializeField]
	public List<BalanceProperty> prop_continueHitMin;
	
	[SerializeField]
	public List<BalanceProperty> prop_continueHitMax;
	
	/// <summary>
	/// Scanned in array order by GetBalanceStep.
	/// </summary>
	public BalanceChange[] balanceSteps;
	public float def_velocityWalk = 1.0f;
	public float def_velocityRun = 6.0f;
	public float def_velocityRoll = 3.4f;
	public float def_velocityRunStrafe = 3.0f;

	/// <summary>
	/// With no step this returns the stored entry itself; otherwise it returns a new object with
	/// the same _from.
	/// </summary>
	public BalanceProperty GetStartHitMin(int kills, int index = 0)
	{
		int balanceStep = GetBalanceStep(kills);
		
		if(balanceStep < 0)
		{
			return prop_startHitMin[index];
		}
		else
		{
		    BalanceChange step = this.balanceSteps[balanceStep];		
		    return new BalanceProperty(){_from = prop_startHitMin[index]._from, _value = (prop_startHitMin[index]._value * step.baseBalanceMultiplier)};
		}
	}
	
	public BalanceProperty GetStartHitMax(int kills, int index = 0)
	{
		int balanceStep = GetBalanceStep(kills);
		
		if(balanceStep < 0)
		{
			return prop_startHitMax[index];
		}
		else
		{	
		    BalanceChange step = this.balanceSteps[balanceStep];
		    BalanceProperty result = new BalanceProperty();
		    // This is how much the min was reduced by the multiplier; the max drops by the same
		    // amount.
		    float lostByDecreasingStartHitMin = (prop_startHitMin[index]._value - (prop_startHitMin[index]._value * step.baseBalanceMultiplier));		
		    result._from = prop_startHitMax[index]._from;
		    result._value = prop_startHitMax[index]._value - lostByDecreasingStartHitMin;
		    return result;
		}
	}
	
	public BalanceProperty GetContinueHitMin(int kills, int index = 0)
	{
		int balanceStep = GetBalanceStep(kills);
		
		if(balanceStep < 0)
		{
			return prop_continueHitMin[index];
		}
		else
		{
		    BalanceChange step = this.balanceSteps[balanceStep];		
		    return new BalanceProperty(){_from = prop_continueHitMin[index]._from, _value = (prop_continueHitMin[index]._value * step.baseBalanceMultiplier)};
		}
	}
	
	public BalanceProperty GetContinueHitMax(int kills, int index = 0)
	{
		int balanceStep = GetBalanceStep(kills);
		
		if(balanceStep < 0)
		{
			return prop_continueHitMax[index];
		}
		else
		{	
		    BalanceChange step = this.balanceSteps[balanceStep];		
		    BalanceProperty result = new BalanceProperty();
		    // This uses continueHitMin, so the continue range keeps its own gap.
		    float lostByDecreasingStartHitMin = (prop_continueHitMin[index]._value - (prop_continueHitMin[index]._value * step.baseBalanceMultiplier));		
		    result._from = prop_continueHitMax[index]._from;
		    result._value = prop_continueHitMax[index]._value - lostByDecreasingStartHitMin;
		    return result;
		}
	}
	
	public int GetBalanceStep(int kills)
	{
		// -1 means no step applies, either because balanceSteps is null or because no threshold
		// has been reached.
		int index = -1;
		
		if(this.balanceSteps == null)
		{
			return index;
		}
		
		for(int i = 0; i < this.balanceSteps.Length; i++)
		{
			// Later matches overwrite earlier ones. With thresholds 10, 25, 50 and 30 kills, the
			// result is 1.
			if(kills >= this.balanceSteps[i].killThreshold)
			{
				index = i;
			}
		}
		
		return index;
	}
}

/// <summary>
/// Pairs a kill count with the multiplier applied to hit minimums once that count is reached.
/// </summary>
[System.Serializable]
public class BalanceChange
{
	public int killThreshold;
	public float baseBalanceMultiplier;
}
