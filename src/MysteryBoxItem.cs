/*
 * Gear item whose contents are a weighted list of settings, each with a prob in percent out of 100
 * and an amount range. The indexer reads and writes an entry's prob, Total and Free report the
 * used and remaining share, Distribute rescales the weights, and RandomObject draws one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class MysteryBoxItem : GearItem {
	
	[SerializeField]
	private List<GearItemSetting> objects = new List<GearItemSetting>();
	public MysteryBoxItem() {
	}

    public float this [GearItemSetting key]
    {
        get { return GetValue(key); }
        set { SetValue(key, value); }
    }
    
    public List<GearItemSetting> Objects {
        get {
            return objects;
        }
    }
    
    public void Add(GearItemSetting obj){
        objects.Add(obj);
    }
    
    public void Remove(GearItemSetting obj){
        objects.Remove(obj);
    }
    
    public float Total(){
        float total = 0;
        foreach(GearItemSetting obj in objects){
            total += obj.prob;
        }
        
        return total;
    }
    
    public float Free(){
        return 100 - Total();
    }
    
    /// <summary>
    /// Scales each prob to its share of toDistribute and rounds it, then spreads the rounding
    /// remainder over the first entries. Example: probs 1, 1, 1 with toDistribute 10 each become 3,
    /// leaving 1, so the first entry ends at 4.
    /// </summary>
    public void Distribute(float toDistribute){
        float total = Total();
        float restToDistribute = toDistribute;
		for (int i=0; i<objects.Count; i++) 
		{
			float prob = objects[i].prob;
			float percent = prob / total;
			float newProb = percent * toDistribute;
			newProb = Mathf.Round(newProb);
			
			restToDistribute -= newProb;
			
			objects[i].prob = newProb;
        }

		int d = Mathf.RoundToInt(Mathf.Abs(restToDistribute));
		
		for(int i=0;i<d;++i){
			objects[i].prob += restToDistribute/d;
		}
    }
    
    public GearItem RandomObject(out int amount) {
		// Rolls 0 to 100 and walks the running sum of probs. Example: with probs 20, 50, 30, a
		// roll of 60 passes 20 and stops at 70, picking the second entry. A skin part whose skin
		// is no longer locked is skipped, and the roll then falls through to later entries.
		float time = Random.Range(0f, 100f);
		float sum = 0f;
        amount = 0;
		foreach(GearItemSetting o in objects) 
		{
			sum += o.prob;
			if (time <= sum)
            {
				amount = Random.Range(o.amount_from, o.amount_to + 1); //Max is exclusive so will be one step lower than to-value
                if (o.item is WeaponSkinPartItem && !PersistentDataAccessors.IsSkinLocked((o.item as WeaponSkinPartItem).skin.uniqueKey))
                {
                    DDebug.Log("skipping = " + (o.item as WeaponSkinPartItem).skin.uniqueKey, LogTags.USER_PURCHASE);
                    continue;                    
                }
                return o.item;
            }
        }
		
		// Reached when the roll exceeds every running sum, e.g. when probs total under 100 or the
		// matching entry was skipped; the first entry is returned in that case.
		if(objects.Count > 0)
        {
			amount = Random.Range(objects[0].amount_from, objects[0].amount_to + 1); //Max is exclusive so will be one step lower than to-value
			return objects[0].item;
        }
        
        amount = 0;
        return null;
    }

    #region Dictionary
    private float GetValue(GearItemSetting obj)
    {
        return obj.prob;
    }

    private void SetValue(GearItemSetting key, float val)
    {
        key.prob = val;
    }
    #endregion Dictionary
}
