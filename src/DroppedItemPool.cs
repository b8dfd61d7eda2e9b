/*
 * Spawns dropped-item prefabs at world positions and reports the drop-chance bonus for owned
 * items. Prefabs are looked up by item type in droppedItemPrefabs, and each spawned item plays an
 * entry animation, either a LeanTween rise and fall or the prefab's own TweenBulb, and shows its
 * hologram when that animation ends.
 */
using UnityEngine;
using UnityHelpers;

public class DroppedItemPool : MonoSingleton<DroppedItemPool>
{
	public DroppedItem[] droppedItemPrefabs;

	public bool waitForLastPowerup = true;

	public float lastPowerupDelay = 1.5f;

	public override void Init()
	{
	}

	/// <summary>
	/// The first prefab matching the type decides the result: -1 if its item is not bought,
	/// otherwise the bonus at the upgrade level returned by IsItemUpgraded. A type with no prefab
	/// also gives -1.
	/// </summary>
	public float GetDroppedItemDropChanceBonus(DroppableItemEnum type)
	{
		foreach (DroppedItem droppedItem in droppedItemPrefabs)
		{
			if (droppedItem != null && droppedItem.itemType == type)
			{
				if (PersistentDataAccessors.ItemIsBought(droppedItem.item))
				{
					return droppedItem.item.dropIncreaseUpgrades[PersistentDataAccessors.IsItemUpgraded(droppedItem.item, GameConsts.UPGRADE_NAME_DROP_CHANCE)].theValue;
				}
				return -1f;
			}
		}
		return -1f;
	}

	public static DroppedItem InstantiateDroppedItem(GameObject prefab, Vector3 pos, Enemy owner = null)
	{
		GameObject g = Object.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
		DroppedItem component = g.GetComponent<DroppedItem>();
		if (component.tween == null)
		{
			// Rises 2 units over 0.5 s; the second tween waits 0.5 s and then falls back over 0.5
			// s, so the hologram appears about 1 s after spawning.
			LTDescr lTDescr = LeanTween.moveLocalY(g, pos.y + 2f, 0.5f);
			lTDescr.setEase(LeanTweenType.easeInOutSine);
			lTDescr = LeanTween.moveLocalY(g, pos.y, 0.5f);
			lTDescr.setEase(LeanTweenType.easeInSine);
			lTDescr.setDelay(0.5f);
			lTDescr.onComplete = delegate
			{
				g.GetComponent<DroppedItem>().ShowHologram();
			};
		}
		else
		{
			TweenBulb component2 = g.GetComponent<TweenBulb>();
			component2.onComplete = delegate
			{
				g.GetComponent<DroppedItem>().ShowHologram();
			};
			component2.enabled = true;
		}
		DroppedItem component3 = g.GetComponent<DroppedItem>();
		component3.enemyOwner = owner;
		return component3;
	}

	public void CreateDroppedItem(DroppableItemEnum type, Vector3 position, Enemy owner = null)
	{
		// Every prefab matching the type is spawned, so a type listed twice drops twice.
		foreach (DroppedItem droppedItem in droppedItemPrefabs)
		{
			if (droppedItem != null && droppedItem.itemType == type)
			{
				InstantiateDroppedItem(droppedItem.gameObject, position, owner);
			}
		}
	}

	public DroppedItem CreateDroppedItemFromPrefab(GameObject dropItemPrefab, Vector3 position)
	{
		return InstantiateDroppedItem(dropItemPrefab, position);
	}
}
