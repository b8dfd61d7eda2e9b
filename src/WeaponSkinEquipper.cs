using UnityEngine;

/// <summary>
/// Puts the equipped skin's material on each weapon model of the player. go_weapons are the models,
/// named after their weapons' item keys.
/// </summary>
public class WeaponSkinEquipper : MonoBehaviour
{
	public GameObject[] go_weapons;

	public void SetWeaponSkins()
	{
		GearItemCollection weapons = EquipmentManager.Instance.GetAllAvailableWeapons();
		foreach (GameObject weaponObject in go_weapons)
		{
			WeaponItem weapon = weapons.GetByName(weaponObject.name) as WeaponItem;
			if (weapon == null)
			{
				continue;
			}

			// Without an equipped skin the weapon's default material is used.
			string skinKey = PersistentDataAccessors.GetEquippedSkin(weapon.itemKey);
			string materialName = weapon.defaultSkinMaterialName;
			if (weapon.availableSkins != null)
			{
				foreach (WeaponSkin skin in weapon.availableSkins)
				{
					if (skin.uniqueKey == skinKey)
					{
						materialName = skin.inGameMaterialName;
					}
				}
			}

			Material material = Resources.Load(materialName) as Material;
			if (material == null)
			{
				continue;
			}
			foreach (Renderer weaponRenderer in weaponObject.GetComponentsInChildren<Renderer>(true))
			{
				weaponRenderer.sharedMaterial = material;
			}
		}
	}
}
