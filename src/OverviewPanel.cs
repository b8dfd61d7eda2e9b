/*
 * Shows the primary and secondary weapons with their power, maximum power, name and skin icon, and
 * lets the player swap them. The switch button swaps the items equipped in the "weapon" and
 * "pistol" slots and then redraws the panel; enabling the panel also redraws it. Each weapon's
 * icon comes from its equipped skin, or from its first available skin when no skin is saved.
 */
using UnityEngine;

public class OverviewPanel : MonoBehaviour
{
	private const int maxIconWidth = 512;

	private const int maxIconHeight = 330;

	private WeaponItem bottomWeapon;

	private WeaponItem topWeapon;

	public UILabelExt bottomName;

	public UILabelExt bottomTotalPowerValue;

	public UILabelExt bottomMaxPowerValue;

	public UILabelExt topName;

	public UILabelExt topTotalPowerValue;

	public UILabelExt topMaxPowerValue;

	public UITexture bottomIcon;

	public UITexture topIcon;

	public UIButtonDelegate switchButton;

	private void Awake()
	{
		// The swap has to run before Refresh so that the redraw reads the new slot contents.
		switchButton.onClickHandler = delegate
		{
			SwitchWeapons();
			Refresh();
		};
	}

	private void OnEnable()
	{
		Refresh();
	}

	private void SwitchWeapons()
	{
		// Both slots are read before either is written, so the second write still has the original
		// "weapon" item.
		string equippedItemInSlot = PersistentDataAccessors.GetEquippedItemInSlot("weapon");
		string equippedItemInSlot2 = PersistentDataAccessors.GetEquippedItemInSlot("pistol");
		PersistentDataAccessors.EquipItemToSlot("weapon", equippedItemInSlot2);
		PersistentDataAccessors.EquipItemToSlot("pistol", equippedItemInSlot);
	}

	public void Refresh()
	{
		// The top row shows the secondary weapon and the bottom row shows the primary one.
		topWeapon = EquipmentManager.Instance.GetSecondaryWeapon();
		topTotalPowerValue.text = topWeapon.WeaponPower.ToString();
		topMaxPowerValue.text = "/" + topWeapon.MaxWeaponPower;
		topName.text = topWeapon.gearName;
		bottomWeapon = EquipmentManager.Instance.GetPrimaryWeapon();
		bottomTotalPowerValue.text = bottomWeapon.WeaponPower.ToString();
		bottomMaxPowerValue.text = "/" + bottomWeapon.MaxWeaponPower;
		bottomName.text = bottomWeapon.gearName;
		string text = PersistentDataAccessors.GetEquippedSkin(topWeapon.itemKey);
		Debug.Log("equippedSkin:" + text);
		// Falls back to the first listed skin. If no skin is saved and the weapon has no skins at
		// all, the icon is left unchanged.
		if (string.IsNullOrEmpty(text) && topWeapon.availableSkins.Length > 0)
		{
			text = topWeapon.availableSkins[0].uniqueKey;
		}
		if (!string.IsNullOrEmpty(text))
		{
			foreach (WeaponSkin weaponSkin in topWeapon.availableSkins)
			{
				if (weaponSkin.uniqueKey == text)
				{
					string iconTextureName = weaponSkin.iconTextureName;
					if (!string.IsNullOrEmpty(iconTextureName))
					{
						Debug.Log("asda");
						// Passes the 512 by 330 limits from the constants to the loader.
						WeaponIconLoader.ActiveInstance.SetTexture(topIcon, iconTextureName, maxIconWidth, maxIconHeight);
					}
					break;
				}
			}
		}
		string text2 = PersistentDataAccessors.GetEquippedSkin(bottomWeapon.itemKey);
		if (string.IsNullOrEmpty(text2) && bottomWeapon.availableSkins.Length > 0)
		{
			text2 = bottomWeapon.availableSkins[0].uniqueKey;
		}
		if (!string.IsNullOrEmpty(text2))
		{
			foreach (WeaponSkin weaponSkin2 in bottomWeapon.availableSkins)
			{
				if (weaponSkin2.uniqueKey == text2)
				{
					string iconTextureName2 = weaponSkin2.iconTextureName;
					if (!string.IsNullOrEmpty(iconTextureName2))
					{
						WeaponIconLoader.ActiveInstance.SetTexture(bottomIcon, iconTextureName2, maxIconWidth, maxIconHeight);
					}
					break;
				}
			}
		}
	}
}
