/*
 * Each entry point picks a gear item, stores it as EquipmentManager's itemToShow and opens the
 * armory tab for it through UIMap. OnClick picks the secondary weapon. The static helpers take an
 * item, the first not-unlocked weapon at a total power, or a spec-ops weapon by tier.
 */
using UnityEngine;

public class ShowArmoryTabButton : MonoBehaviour
{
    private void OnClick ()
    {
        EquipmentManager.Instance.itemToShow = EquipmentManager.Instance.GetSecondaryWeapon();
        string tab = EquipmentManager.Instance.GetTabNameForItem(EquipmentManager.Instance.itemToShow);
        UIMap.Show(tab, null);
    }

    public static void ShowItem(GearItem item)
    {
        EquipmentManager.Instance.itemToShow = item;
        string tab = EquipmentManager.Instance.GetTabNameForItem(item);
        UIMap.Show(tab, null);
    }

    public static void ShowFirstItemWithPower(int totalPower)
    {
        EquipmentManager.Instance.itemToShow = EquipmentManager.Instance.GetFirstNotUnlockedWeaponWithTotalPower(totalPower);
        string tab = EquipmentManager.Instance.GetTabNameForItem(EquipmentManager.Instance.itemToShow);
        UIMap.Show(tab, null);
    }

	public static void ShowWeaponForSpecOpsWithTier(int tier)
	{
		EquipmentManager.Instance.itemToShow = EquipmentManager.Instance.GetWeaponForSpecOpsWithTier(tier);
		string tab = EquipmentManager.Instance.GetTabNameForItem(EquipmentManager.Instance.itemToShow);
		UIMap.Show(tab, null);
	}
	
    public static void SwitchSceneAndShowFirstItemWithPower(int totalPower, string sceneName)
    {
        EquipmentManager.Instance.itemToShow = EquipmentManager.Instance.GetFirstNotUnlockedWeaponWithTotalPower(totalPower);
        string tab = EquipmentManager.Instance.GetTabNameForItem(EquipmentManager.Instance.itemToShow);
        // Instead of showing the tab now, it becomes UIMap's default view and then the scene is
        // loaded.
        UIMap.defaultView = tab;
        Application.LoadLevel(sceneName);
    }
}
