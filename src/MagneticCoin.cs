/*
 * Collects a dropped coin once the shared vacuum flag is on and the player's horizontal distance
 * is under collectingXDistance. It sends both collect events, activates the DroppedItem bonus and
 * plays the coin hit. The static fields are set from outside and shared by every coin.
 */
using UnityEngine;

public class MagneticCoin : MonoBehaviour
{
	public static Transform playerTransform;
	public static bool coinVacuumEnabled;
	public static float collectingXDistance = 15.0f;
	
	private Transform coinTransform;
	private bool coinVacuumed;
	
	private void Start()
	{
		this.coinTransform = base.gameObject.transform;
	}
	
	private void Update()
	{
		// Only the x axis is compared, so height and depth differences do not matter.
		if(MagneticCoin.coinVacuumEnabled && !this.coinVacuumed && playerTransform)
		{
			if(Mathf.Abs(playerTransform.position.x-coinTransform.position.x) < collectingXDistance)
			{
				DroppedItem component = base.gameObject.GetComponent<DroppedItem>();
				Evt<string>.Dispatch("TaskCollectEvent", component.name);
				Evt<string>.Dispatch("TaskCollectWithVacuumEvent", component.name);
				component.ActivateBonus();
				EnemyHitHelpers.CoinHit(this.coinTransform.position, base.gameObject.GetComponent<Rigidbody>(), base.gameObject.GetComponent<SimpleRotateItem>(), default(Vector3));
				// Marks the coin so it is collected only once.
				this.coinVacuumed = true;
			}
		}
	}
}
