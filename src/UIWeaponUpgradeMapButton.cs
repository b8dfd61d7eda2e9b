/*
 * Plays a blink on click, and only after it finishes opens the upgrade panel for the weapon in the
 * enclosing WeaponBuyEquip, then runs the normal view navigation.
 */
using Galnovia.AnimEngine;
using System;
using UnityEngine;
using UnityHelpers;

public class UIWeaponUpgradeMapButton : UIMapButton {
    public bool upgradePistol = false;
    public override void OnClick() {
        
        var blinkSprite = gameObject.SafeComponent<UISpriteBlink>();
        blinkSprite.OnFinished = () => {
            if(gameObject.activeInHierarchy && isEnabled) {
                var weaponElement = GetComponentInParent<WeaponBuyEquip>();
                if(weaponElement) {
                    string name = weaponElement.item.name;
                    // Instantiated objects carry a (Clone) suffix, which is stripped so the
                    // equipped secondary weapon's name matches the item name; upgradePistol is
                    // false only for that weapon.
                    if(name == EquipmentManager.Instance.GetSecondaryWeapon().name.Replace("(Clone)", string.Empty)) {
                        upgradePistol = false;
                    } else {
                        upgradePistol = true;
                    }
                    WeaponUpgradePanel.ShowWeapon((WeaponItem)weaponElement.item);
                }
            }                   
            // Runs even when the panel was skipped; the base repeats the active and enabled check.
            base.OnClick();
        };
        blinkSprite.SetAnimationParams(gameObject, 0.0f, 0, false);
        blinkSprite.Play();
    }
}
