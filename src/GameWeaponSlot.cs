/*
 * HUD slot that shows an ammo count and activates only the icon whose GameObject name equals the
 * item equipped in a given slot. FadeIn and FadeOut set the widget alpha to 1 or 0.7 when a
 * UIWidget is present.
 */
using UnityEngine;

public class GameWeaponSlot : MonoBehaviour
{
	// Fields
	public UILabelExt ammoCounter;
	public GameObject weaponIcons;
	UIWidget widget;


	// Methods
	void Awake()
	{
		this.widget = GetComponent<UIWidget>();
	}

	public void SetAmmoCounter(int count)
	{
		this.ammoCounter.text = count.ToString();
	}

	public void SetWeaponIcon(string slot)
	{
		string equippedItemInSlot = PersistentDataAccessors.GetEquippedItemInSlot(slot);
		GameObject[] array = this.weaponIcons.GetComponent<BehaviorArray>().array;

		foreach (GameObject gameObject in array)
		{
			gameObject.SetActive(gameObject.name == equippedItemInSlot);
		}

		NGUIHelpers.RefreshPanelForGameObject(this.weaponIcons);
	}

	public void FadeIn()
	{
		if (this.widget)
		{
			this.widget.alpha = 1f;
		}
	}

	public void FadeOut()
	{
		if (this.widget)
		{
			this.widget.alpha = 0.7f;
		}
	}
}
