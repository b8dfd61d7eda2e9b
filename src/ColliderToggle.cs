/*
 * Toggles this object's collider. Disabling is skipped while the ninth mission of the first
 * mission set is null or locked.
 */
using UnityEngine;

public class ColliderToggle : MonoBehaviour 
{
	public void EnableCollider()
	{
		this.GetComponent<Collider>().enabled = true;
	}
	
	
	public void DisableCollider()
	{
		ChallengeMission magnetMission = PersistentAssets.instance.allWorldsMissions.missionSets[0].missions[8];
		if(magnetMission != null && !magnetMission.Locked)
			this.GetComponent<Collider>().enabled = false;
	}
	
}
