/*
 * Shows the upgrade view for one weapon. The static ShowWeapon stores that weapon in a field
 * shared by every instance, and OnEnable calls Refresh, so ShowWeapon has to run before the panel
 * is enabled. Refresh points the back button at the category's tab, fills the stats panel, and
 * sets the secondary icon to the sprite of the equipped skin, falling back to the first available
 * skin.
 */
using System;
using UnityEngine;

public class WeaponUpgradePanel : MonoBehaviour
{
    public UISprite secondaryIcon; // Attached to SecondaryIcon
    public WeaponStatsPanel upgradeStats; //UpgradeStats
    public static bool showPistol;
    private static WeaponItem displayedWeapon = null;

    public UIMapButton backButton;

    /// <summary>
    /// The icon's scale is divided by this value; e.g. 2 shows it at half its pixel size, and 1.25
    /// at 0.8.
    /// </summary>
    [Range(1f, 2f)]
    public float secondaryIconSize;

    void OnEnable()
    {
        Refresh();
    }

    public static void ShowWeapon(WeaponItem weaponItem)
    {
        displayedWeapon = weaponItem;
    }

    private void Refresh()
    {
        var primaryWeaponSkin = PersistentDataAccessors.GetEquippedSkin(displayedWeapon.itemKey);

        // Categories not listed here leave viewName at its previous value.
        switch (displayedWeapon.category)
        {
            case GearItem.GearItemCategory.PISTOL:
                backButton.viewName = "pistolTab_get";
                break;
            case GearItem.GearItemCategory.SHOTGUN:
                backButton.viewName = "shotgunTab_get";
                break;
            case GearItem.GearItemCategory.HEAVY_RIFLE:
                backButton.viewName = "heavyRifleTab_get";
                break;
            case GearItem.GearItemCategory.SMG:
                backButton.viewName = "smgTab_get";
                break;
            case GearItem.GearItemCategory.ASSAULT_RIFLE:
                backButton.viewName = "assaultRifleTab_get";
                break;
        }

        upgradeStats.Show(displayedWeapon, true, true);

        // When no skin is stored, the first available skin is used; when there are no skins, the
        // key stays empty and the icon keeps its previous sprite.
        if (String.IsNullOrEmpty(primaryWeaponSkin))
        {
            if (displayedWeapon.availableSkins.Length > 0)
            {
                primaryWeaponSkin = displayedWeapon.availableSkins[0].uniqueKey;
            }
        }

        if (displayedWeapon is WeaponItem && !String.IsNullOrEmpty(primaryWeaponSkin))
        {
            // Skins are matched by uniqueKey; the loop stops at the first match even if its sprite
            // name is empty, in which case the icon is left as it was.
            foreach (WeaponSkin skin in displayedWeapon.availableSkins)
            {
                if (skin.uniqueKey == primaryWeaponSkin)
                {
                    string skinShopItemSpriteName = skin.shopItemSpriteName;
                    if (!String.IsNullOrEmpty(skinShopItemSpriteName))
                    {
                        secondaryIcon.spriteName = skinShopItemSpriteName;
                        secondaryIcon.GetComponent<AutoAtlas>().Refresh();
                        secondaryIcon.MakePixelPerfect();
                        // The scaling is applied after MakePixelPerfect, so the icon shows at its
                        // sprite's pixel size divided by secondaryIconSize.
                        secondaryIcon.gameObject.transform.localScale = new Vector3(1f / secondaryIconSize,
                            1f / secondaryIconSize,
                            1);
                    }
                    break;
                }
            }
        }
    }
}
