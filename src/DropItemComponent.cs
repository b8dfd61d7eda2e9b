/*
 * Picks at most one entry from a weighted list. It rolls a number from 0 to 100 and walks a
 * running total of each entry's probability plus its bonus from DroppedItemPool, skipping any
 * entry whose bonus is negative.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DropItemComponent : MonoBehaviour
{
    public float nothingProbability;
    public DroppableItem[] items;

    public DroppableItem DropItem()
    {
        float random = Random.Range(0f, 100f);
        var maxValue = 0f;
        var bonusChange = 0f;
        foreach (DroppableItem item in items)
        {
            bonusChange = DroppedItemPool.instance.GetDroppedItemDropChanceBonus(item.item);
            if (bonusChange < 0)
            {
                continue;
            }

            maxValue += item.probability + bonusChange;

            // With weights 30 and 20 and zero bonuses, a roll of 42 passes the first total of 30
            // and returns the second entry at 50, while a roll of 60 falls through to null.
            if (random < maxValue)
            {
                return item;
            }
        }

        return null;
    }
}

[System.Serializable]
public class DroppableItem
{
    [SerializeField] public DroppableItemEnum item;
    [SerializeField] public float probability;
}
