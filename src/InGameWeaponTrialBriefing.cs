/*
 * Shows a weapon-trial briefing that picks a weighted random weapon from survivalWeapons, shows
 * its stats and icon, and equips it in the weapon slot when play is pressed. The weapon equipped
 * at Awake is remembered and put back in OnDestroy. Changing weapon costs hard currency, going
 * through PurchasePopup when the balance is short, locks the change button and fires the NewWeapon
 * animator trigger. SetRandomItem and UnlockChangeWeaponButton are public so other code can
 * re-roll the weapon and reopen the button.
 */
using UnityEngine;
using System.Linq;
using UnityHelpers;

public class InGameWeaponTrialBriefing : MonoBehaviour
{
	private const int targetWeaponIconWidth = 540;
	private const int maxWeaponIconHeight = 260;
	private const int weaponChangePrice = 1;
	public GearItem[] survivalWeapons;
	/// <summary>
	/// Weights parallel to survivalWeapons: entry i is the relative chance of survivalWeapons[i].
	/// Both arrays need the same length and at least one entry.
	/// </summary>
	public int[] weaponChanceMultiplier;
	
	public UIButtonDelegate playButton;
	public UIButtonDelegate changeWeaponButton;
	
	public UISprite weaponIcon;
	public UILabelExt weaponNameLabel;
	public UILabelExt weaponTierLabel;
	public UILabelExt firepowerLabel;
	public UILabelExt accuracyLabel;
	public UILabelExt firerateLabel;
	public UILabelExt clipSizeLabel;
	public UILabelExt reloadLabel;
	
	private Animator animator;
	/// <summary>
	/// Set while a paid change is in progress so further clicks are ignored. Only
	/// UnlockChangeWeaponButton clears it.
	/// </summary>
	private bool lockChangeWeaponButton;
	
	private int newWeaponAnimHash;
	
	private WeaponItem selectedWeapon;
	private string oldWeapon;
	
	/// <summary>
	/// Key of the weapon last shown, so SetRandomItem never shows the same weapon twice in a row.
	/// </summary>
	private string lastRandomedWeapon;
	
	private void Awake()
	{
		this.animator = this.GetComponent<Animator>();
		lastRandomedWeapon = string.Empty;
		lockChangeWeaponButton = false;
		
		newWeaponAnimHash = Animator.StringToHash("NewWeapon");
		
		oldWeapon = PersistentDataAccessors.GetEquippedItemInSlot("weapon");
		
		playButton.onClickHandler = delegate {
			PersistentDataAccessors.EquipItemToSlot("weapon", selectedWeapon.itemKey);
			
			var mission = MonoSingleton<ChallengeBalance>.instance.currentMission;
			Evt<string>.Dispatch("GameAnalytics.NewScreenShowed", mission.missionName);
			
			var gio = this.GetComponent<UIGenericInOut>();
			EnemyCommandShowHideMovieStrips.ShowHideMovieStrips(false, 0.01f);
			MonoSingleton<PlayerManager>.instance.GoButtonClicked();
			this.gameObject.SetActive(false);
			
			Evt<ChallengeMission>.Dispatch("GameAnalytics.MissionStarted", mission);
		};
		
		changeWeaponButton.onClickHandler = delegate {
			if(!lockChangeWeaponButton)
			{
				// Pays directly when the balance covers the price. Otherwise the purchase popup is
				// shown with ChangeWeapon as its callback.
				if(UserPreferences.HardCurrency >= weaponChangePrice)
				{
					ChangeWeapon();
				}
				else
				{
					PurchasePopup.Instance.Show(weaponChangePrice, false, "SurvivalWeaponSwitch", delegate() {
						ChangeWeapon();
					});
				}
			}
		};
	}
	
	private void OnEnable()
	{
		SetRandomItem();
	}
	
	private void OnDestroy()
	{
		// Restores the weapon that was equipped when this panel woke, so the trial weapon is not
		// left in the slot.
		PersistentDataAccessors.EquipItemToSlot("weapon", oldWeapon);
	}
	
	private void ChangeWeapon()
	{
		UserPreferences.HardCurrency -= weaponChangePrice;
		lockChangeWeaponButton = true;
		this.animator.SetTrigger(newWeaponAnimHash);
	}
	
	private void SetItem(WeaponItem weapon, int skinIndex)
	{
		selectedWeapon = weapon;
		weaponNameLabel.text = weapon.gearName;
		weaponTierLabel.text = Localization.Get("arsenalTier", true) + weapon.tier.ToString();
		firepowerLabel.text = weapon.WeaponPower.ToString();
		accuracyLabel.text = weapon.Accuracy.ToString() + "%";
		firerateLabel.text = weapon.RateOfFire.ToString() + " RPS";
		clipSizeLabel.text = weapon.ClipCapacity.ToString() + " RNDS";
		reloadLabel.text = weapon.Cooldown.ToString() + " SEC";
		
		weaponIcon.spriteName = weapon.availableSkins[skinIndex].shopItemSpriteName;
		weaponIcon.GetComponent<AutoAtlas>().Refresh();
		weaponIcon.MakePixelPerfect();

		// Width-to-height ratio of the atlas sprite, used to fit the icon 540 wide, or 260 tall
		// when that width would be too tall. Example: a 400x200 sprite has ratio 2, giving
		// 540x270; 270 exceeds 260, so the icon becomes 520x260.
		var ratio = (float)weaponIcon.atlas.GetSprite(weaponIcon.spriteName).width / weaponIcon.atlas.GetSprite(weaponIcon.spriteName).height;

		weaponIcon.width = targetWeaponIconWidth;
		weaponIcon.height = (int)(targetWeaponIconWidth * (1f/ratio));

		if(weaponIcon.height > maxWeaponIconHeight)
		{
			weaponIcon.height = maxWeaponIconHeight;
			weaponIcon.width = (int)(maxWeaponIconHeight * ratio);
		}
	}
	
	public void SetRandomItem()
	{
		int totalWeight = weaponChanceMultiplier.Aggregate((a, b) => a + b);
		int[] cumulativeArray = new int[weaponChanceMultiplier.Length];
		WeaponItem weapon;
		
		do
		{
			// Draws from 0 to totalWeight inclusive, since the int overload of Random.Range
			// excludes its max, then walks the running totals to the first one that reaches the
			// draw. With weights {1,3} the totals are {1,4}: draws 0 and 1 pick index 0, draws 2
			// to 4 pick index 1, and the last index is the fallback.
			int randomItem = Random.Range(0, totalWeight + 1);
			int i = 0;
			cumulativeArray[0] = weaponChanceMultiplier[0];
			for (int j = 1; j < weaponChanceMultiplier.Length; j++)
			{
				cumulativeArray[j] = cumulativeArray[j - 1] + weaponChanceMultiplier[j];
			}
			while (randomItem > cumulativeArray[i] && i != weaponChanceMultiplier.Length - 1)
			{
				i++;
			}
			// A pick whose key equals lastRandomedWeapon is drawn again, so the weights must be
			// able to reach at least two different weapons.
			weapon = survivalWeapons[i] as WeaponItem;
		} while(weapon.itemKey == lastRandomedWeapon);
		
		lastRandomedWeapon = weapon.itemKey;
		
		SetItem(weapon, 0);
	}
	
	public void UnlockChangeWeaponButton()
	{
		this.lockChangeWeaponButton = false;
	}
}
