/*
 * Shows a weapon's shop sprite for its equipped skin in a slot button. SetIcon takes the sprite
 * name, refreshes an AutoAtlas on the icon if there is one, and fits the sprite inside its wrapper
 * widget.
 */
using UnityEngine;
using System;
using UnityHelpers;

public class WeaponSlotButton : MonoBehaviour
{
    [SerializeField]
    private UISprite Icon;
    [SerializeField]
    private UIWidget IconWrapper;

    public void SetIcon(WeaponItem weapon)
    {
        Icon.spriteName = this.GetAtlasName(weapon);
        var atlas = Icon.GetComponent<AutoAtlas>();
        if (atlas != null)
        {
            atlas.Refresh();
        }

        UISpriteScaler.FitSpriteInside(Icon, IconWrapper);
    }

    /// <summary>
    /// With no equipped skin stored, falls back to the first available skin and returns its
    /// shopItemSpriteName. Returns an empty string when no skin key matches, as happens when the
    /// weapon has no skins.
    /// </summary>
    private string GetAtlasName(WeaponItem weapon)
    {
        string equippedSkin = PersistentDataAccessors.GetEquippedSkin(weapon.itemKey);

        if(String.IsNullOrEmpty(equippedSkin) && weapon.availableSkins.Length > 0)
        {
            equippedSkin = weapon.availableSkins[0].uniqueKey;
        }

        foreach (var skin in weapon.availableSkins)
        {
            if (skin.uniqueKey == equippedSkin)
                return skin.shopItemSpriteName;
        }

        return String.Empty;
    }
}
