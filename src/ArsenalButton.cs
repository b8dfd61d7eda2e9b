/*
 * On click, opens the weapon tab view that matches a weapon's category and stores the chosen view
 * in the inherited viewName. The bottom slot uses the primary weapon, and the top slot uses the
 * secondary weapon. Otherwise, an active button uses the secondary weapon without setting
 * itemToShow. Each branch maps heavy rifle, shotgun, pistol and SMG to their own tabs and any
 * other category to the assault rifle tab. Until the weapon upgrade guide is finished, the pistol
 * tab is always chosen instead.
 */
using UnityEngine;

public class ArsenalButton : UIMapButton
{
	/// <summary>
	/// This override only calls the base Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

    public bool goToTopSlot = false;
    public bool goToBottomSlot = false;

    public override void OnClick()
    {
        Debug.Log("wo cong zhe li jin xing de xuan ze!!!!!!!");
    	// goToBottomSlot is checked first, so it wins when both flags are set.
    	if (goToBottomSlot)
        {
            switch (EquipmentManager.Instance.GetPrimaryWeapon().category) 
            {
                case GearItem
                    .GearItemCategory.HEAVY_RIFLE: viewName = "heavyRifleTab_get";
                    break;
                case GearItem.GearItemCategory.SHOTGUN: 
                    viewName = "shotgunTab_get";
                    break;
                case GearItem.GearItemCategory.PISTOL: 
                    viewName = "pistolTab_get";
                    break;
                case GearItem.GearItemCategory.SMG: 
                    viewName = "smgTab_get";
                    break;
                default:
                    viewName = "assaultRifleTab_get";
                    break;
            }
			// This overrides the category result while the guide is unfinished.
			if(UnityHelpers.MonoSingleton<MenuGuideManager>.instance.GuideFinish_WeapinUpgrade() == false){
				viewName = "pistolTab_get";
			}
            // itemToShow is set before the view opens, so that the view can read which weapon to
            // display.
            EquipmentManager.Instance.itemToShow = EquipmentManager.Instance.GetPrimaryWeapon();
            UIMap.Show(viewName);
        }
    	else if (goToTopSlot) 
        {

            switch (EquipmentManager.Instance.GetSecondaryWeapon().category)
            {
                case GearItem
                    .GearItemCategory.HEAVY_RIFLE: viewName = "heavyRifleTab_get";
                    break;
                case GearItem.GearItemCategory.SHOTGUN: 
                    viewName = "shotgunTab_get";
                    break;
                case GearItem.GearItemCategory.PISTOL: 
                    viewName = "pistolTab_get";
                    break;
                case GearItem.GearItemCategory.SMG: 
                    viewName = "smgTab_get";
                    break;
                default:
                    viewName = "assaultRifleTab_get";
                    break;
            }
			if(UnityHelpers.MonoSingleton<MenuGuideManager>.instance.GuideFinish_WeapinUpgrade() == false){
				viewName = "pistolTab_get";
			}
            EquipmentManager.Instance.itemToShow = EquipmentManager.Instance.GetSecondaryWeapon();
            UIMap.Show (viewName);
        }
		else if (this.gameObject.activeInHierarchy)
        {

            switch (EquipmentManager.Instance.GetSecondaryWeapon().category)
            {
                case GearItem
                    .GearItemCategory.HEAVY_RIFLE: viewName = "heavyRifleTab_get";
                    break;
                case GearItem.GearItemCategory.SHOTGUN: 
                    viewName = "shotgunTab_get";
                    break;
                case GearItem.GearItemCategory.PISTOL: 
                    viewName = "pistolTab_get";
                    break;
                case GearItem.GearItemCategory.SMG: 
                    viewName = "smgTab_get";
                    break;
                default:
                    viewName = "assaultRifleTab_get";
                    break;
            }
			if(UnityHelpers.MonoSingleton<MenuGuideManager>.instance.GuideFinish_WeapinUpgrade() == false){
				viewName = "pistolTab_get";
			}
            UIMap.Show (viewName);
        }
    }
}
