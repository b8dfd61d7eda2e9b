/*
 * Runs a timed coin-vacuum boost. EnableVacuum starts a countdown from the item's Duration and
 * sets MagneticCoin's static flag. Update ticks the countdown down while neither the game nor
 * boosts are paused, dispatching progress events and then an end event when time runs out.
 */
using UnityEngine;

public class CoinVacuumSettings : MonoBehaviour 
{
	private bool coinVacuumEnabled;
	private float coinVacuumTime;
	private CoinVacuumItem coinVacuumItem;
	
	public float collectingXDistance = 15.0f;
	
	void Start() 
	{
		MagneticCoin.playerTransform = gameObject.transform;
		MagneticCoin.collectingXDistance = collectingXDistance;
	}
	
	
	void Update() 
	{
		if(coinVacuumEnabled && !PlayerManager.instance.paused && PlayerManager.instance.boostsArePaused == false)
		{
			coinVacuumTime -= Time.deltaTime;
			if( coinVacuumTime < 0)
			{
				Evt.Dispatch(coinVacuumItem.itemKey + "_end");
				DisableVacuum();
			}
			else
			{
				// The progress ratio rises from 0 to 1. For example, with Duration 10 and 4
				// seconds left, (10 − 4) / 10 = 0.6.
				Evt<float>.Dispatch(coinVacuumItem.itemKey + "_timeUpdate", (coinVacuumItem.Duration - coinVacuumTime) / coinVacuumItem.Duration);
			}
		}
		
	}
	
	public void EnableVacuum(CoinVacuumItem item)
	{
		coinVacuumItem = item;
		coinVacuumTime = coinVacuumItem.Duration;
		coinVacuumEnabled = true;
		MagneticCoin.coinVacuumEnabled = true;
	}
	
	public void DisableVacuum()
	{
		coinVacuumEnabled = false;
		MagneticCoin.coinVacuumEnabled = false;
	}
	
	
	void OnDestroy()
	{
		// Clears the shared static flag so coins are no longer pulled after this object is gone.
		MagneticCoin.coinVacuumEnabled = false;
	}
}
