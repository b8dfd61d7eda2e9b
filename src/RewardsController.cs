/*
 * Shows a rewards popup for a rank-up or for a box of up to three rewards, and steps through
 * queued reward displays one at a time. The static RewardsSchedule holds actions, and
 * StartSchedule runs and removes the first one. Each Collect click either runs the next action or,
 * once the queue is empty, closes the popup or loads the main menu at the tab stored in view. Each
 * Set* method only fills the left, middle and right slots through SetRewards. Its matching Save*
 * method writes the grant to prefs or user data, so callers need both. Animator triggers drive the
 * box animations, and the AudioSource plays the open and opened clips.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections.Generic;
using UnityHelpers;
using Action = System.Action;

public class RewardsController : AbstractSingletonPopup<RewardsController>
{
	/// <summary>
	/// Shared across all instances. Entries run in insertion order, and each is removed once it has
	/// run.
	/// </summary>
	public static List<Action> RewardsSchedule = new List<Action>();
	public UIButtonDelegate RewardsButton;
	public UIButtonDelegate CollectButton;

	public UISprite RankIcon;
	public UILabelExt RankUpMessage;
	public UILabelExt RankUpDescription;

	public UISprite LeftRewardIcon;
	public UILabelExt LeftRewardLabel;

	public UISprite MiddleRewardIcon;
	public UILabelExt MiddleRewardLabel;

	public UISprite RightRewardIcon;
	public UILabelExt RightRewardLabel;

	public UISprite EaglesRewardSprite;
	public UISprite EnergyRewardSprite;
	public UISprite MedkitRewardSprite;
	public UISprite GrenadeRewardSprite;
	public UISprite AdrenalineRewardSprite;
	public UISprite UziRewardSprite;

	public AudioClip boxOpenSound;
	public AudioClip boxOpenedSound;

	/// <summary>
	/// Found in Start under CollectButton. Its key is changed for unlock and gun rewards.
	/// </summary>
	private UIExtendedLocalize collectButtonText;

	private Animator animator;
	private AudioSource audioSource;
	/// <summary>
	/// The last reward put in each slot. A null argument to SetRewards hides that slot but leaves
	/// its field as it was.
	/// </summary>
	private BoxReward middle;
	private BoxReward left;
	private BoxReward right;

	/// <summary>
	/// Tab name set by SaveUnlockRewardData. When it is empty, finishing the popup just hides it
	/// instead of loading the main menu.
	/// </summary>
	private string view;

	private void Start()
	{
		this.view = string.Empty;
		this.audioSource = this.GetComponent<AudioSource>();
		this.animator = this.GetComponent<Animator>();

		this.collectButtonText = CollectButton.GetComponentInChildren<UIExtendedLocalize>();

		// The first open click plays once. The handler then replaces itself with a no-op, so
		// further clicks do nothing until Collect arms it again.
		this.RewardsButton.onClickHandler = delegate
		{
			this.animator.SetTrigger("OpenBox");
			this.audioSource.clip = this.boxOpenSound;
			this.audioSource.Play();
			this.RewardsButton.onClickHandler = delegate {};
		};

		this.CollectButton.onClickHandler = delegate
		{
			this.animator.SetTrigger("Collect");
			// With nothing queued, the popup finishes: Collect is disabled, the outro runs, then
			// either the main menu loads at view or the object is hidden.
			if (RewardsSchedule.Count <= 0)
			{
				this.CollectButton.onClickHandler = delegate {};
				OnOutroFinish();
				if(!string.IsNullOrEmpty(this.view))
				{
					SceneLoader.Instance.LoadMainMenu(this.view);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				// With more queued, the open button is armed again before the next scheduled
				// action fills the slots.
				this.RewardsButton.onClickHandler = delegate
				{
					this.animator.SetTrigger("OpenBox");
					this.audioSource.clip = this.boxOpenSound;
					this.audioSource.Play();
				};
				StartSchedule();
			}
		};

		// Hidden right after wiring, so the object must start active for Start to run. The Show*
		// methods activate it again.
		this.gameObject.SetActive(false);
	}

	public void StartSchedule()
	{
		// On an empty queue nothing runs.
		if (RewardsSchedule.Count > 0)
		{
			RewardsSchedule[0]();
			RewardsSchedule.RemoveAt(0);
		}
	}

	public void ShowRankUp(bool noReward = false)
	{
		// When the base Show call returns false, the popup stays as it is.
		if(!Show()){
			return;
		}
		this.gameObject.SetActive(true);

		if (noReward)
		{
			this.animator.SetTrigger("OnlyRank");
		}

		// The rank is zero-based and derived from XP. The message shows it plus one, so index 4
		// reads as rank 5.
		var rankNumber = UnityHelpers.MonoSingleton<PersistentAssets>.instance.ranks.GetRank(UserPreferences.XpCount);
		RankIcon.spriteName = UnityHelpers.MonoSingleton<PersistentAssets>.instance.ranks.GetRankIconPrefab(rankNumber).GetComponent<UISprite>().spriteName;
		RankUpMessage.text = Localization.Get("missionRewardsRank") + " " + (rankNumber + 1);
		RankUpDescription.text = string.Format(Localization.Get("missionRewardsPromotion"), UnityHelpers.MonoSingleton<PersistentAssets>.instance.ranks.GetRankName(rankNumber).ToUpper());

		OnIntroFinish();
	}

	public void ShowBox()
	{
		if(!Show()){
			return;
		}
		this.gameObject.SetActive(true);

		this.animator.SetTrigger("OnlyBox");

		OnIntroFinish();
	}

	/// <summary>
	/// Display only: eagles in the middle, one grenade on the left, energy on the right. The amount
	/// comes from the same GetHardCurrency lookup that SaveRankUpRewardData grants, so for the same
	/// newRank the label matches the grant.
	/// </summary>
	public void SetRankUpReward(int newRank)
	{
		var ranks = UnityHelpers.MonoSingleton<PersistentAssets>.instance.ranks;
		var hardCurrency = ranks.GetHardCurrency(newRank);
		var rocketReward = new BoxReward(GrenadeRewardSprite, "1 " + Localization.Get("itemGrenade"), delegate{});

		var eaglesReward = new BoxReward(EaglesRewardSprite, hardCurrency + " " + Localization.Get("eagles"), delegate{});
		var energyReward = new BoxReward(EnergyRewardSprite, Localization.Get("missionRewardsEnergy"), delegate{});

		this.SetRewards(eaglesReward, rocketReward, energyReward);
	}

	/// <summary>
	/// Grants what SetRankUpReward shows: one more grenade in prefs, the rank's hard currency added
	/// to the balance, and energy refilled to max.
	/// </summary>
	public void SaveRankUpRewardData(int newRank)
	{
		var rocketCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("grenade", 0);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("grenade", rocketCount + 1);

		var ranks = UnityHelpers.MonoSingleton<PersistentAssets>.instance.ranks;
		var hardCurrency = ranks.GetHardCurrency(newRank);
		UserPreferences.HardCurrency += hardCurrency;

		DailyChallengeController.RefillEnergyToMax();
	}

	/// <summary>
	/// Display only: medkit in the middle, grenade on the left, adrenaline on the right.
	/// SaveBoostRewardsData adds one to each of their prefs counters.
	/// </summary>
	public void SetBoostRewards()
	{
		var rocketReward = new BoxReward(GrenadeRewardSprite, "1 " + Localization.Get("itemGrenade"), delegate{});

		var medReward = new BoxReward(MedkitRewardSprite, "1 " + Localization.Get("itemMedkit"), delegate{});
		var shieldReward = new BoxReward(AdrenalineRewardSprite, "1 " + Localization.Get("itemAdrenaline"), delegate{});

		SetRewards(medReward, rocketReward, shieldReward);
	}

	public void SaveBoostRewardsData()
	{
		var rocketCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("grenade", 0);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("grenade", rocketCount + 1);
		var medCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("new_medkit_item", 0);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("new_medkit_item", medCount + 1);
		var adrenalineCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("adrenaline", 0);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("adrenaline", adrenalineCount + 1);
	}

	public void SetUnlockReward(WeaponItem[] weapons)
	{
		this.collectButtonText.SetKey(Localization.Get("missionrewardsunlock"));

		// One weapon sits alone in the middle at the larger size. Two go left and right with the
		// middle hidden. Three put weapons[1] in the middle. Any other length changes no slot, so
		// the previous display stays.
		if (weapons.Length == 1)
		{
			var weapon = new BoxReward(weapons[0].defaultSkinSpriteName, weapons[0].gearName.ToUpper() + " " + Localization.Get("missionRewardsUnlock"), delegate {});
			SetRewards(weapon, null, null);
		}
		else if (weapons.Length == 2)
		{
			var weapon1 = new BoxReward(weapons[0].defaultSkinSpriteName, weapons[0].gearName.ToUpper() + " " + Localization.Get("missionRewardsUnlock"), delegate {});
			var weapon2 = new BoxReward(weapons[1].defaultSkinSpriteName, weapons[1].gearName.ToUpper() + " " + Localization.Get("missionRewardsUnlock"), delegate {});
			SetRewards(null, weapon1, weapon2);
		}
		else if (weapons.Length == 3)
		{
			var weapon1 = new BoxReward(weapons[0].defaultSkinSpriteName, weapons[0].gearName.ToUpper() + " " + Localization.Get("missionRewardsUnlock"), delegate {});
			var weapon2 = new BoxReward(weapons[1].defaultSkinSpriteName, weapons[1].gearName.ToUpper() + " " + Localization.Get("missionRewardsUnlock"), delegate {});
			var weapon3 = new BoxReward(weapons[2].defaultSkinSpriteName, weapons[2].gearName.ToUpper() + " " + Localization.Get("missionRewardsUnlock"), delegate {});
			SetRewards(weapon2, weapon1, weapon3);
		}
	}

	public void SaveUnlockRewardData(WeaponItem[] weapons)
	{
		// Up to three weapons are unlocked. Longer arrays unlock none but still reach the tab
		// lookup below.
		if (weapons.Length == 1)
		{
			PersistentDataAccessors.IsWeaponLocked(weapons[0].itemKey, false);
		}
		else if (weapons.Length == 2)
		{
			PersistentDataAccessors.IsWeaponLocked(weapons[0].itemKey, false);
			PersistentDataAccessors.IsWeaponLocked(weapons[1].itemKey, false);
		}
		else if (weapons.Length == 3)
		{
			PersistentDataAccessors.IsWeaponLocked(weapons[0].itemKey, false);
			PersistentDataAccessors.IsWeaponLocked(weapons[1].itemKey, false);
			PersistentDataAccessors.IsWeaponLocked(weapons[2].itemKey, false);
		}

		// The first weapon's category picks the armory tab stored in view. Categories not listed
		// here leave view unchanged. That weapon also becomes EquipmentManager's itemToShow.
		if (weapons.Length > 0 && weapons[0] != null)
		{
			switch (weapons[0].category)
			{
			case GearItem.GearItemCategory.HEAVY_RIFLE:
				view = "heavyRifleTab";
				break;
			case GearItem.GearItemCategory.SHOTGUN:
				view = "shotgunTab";
				break;
			case GearItem.GearItemCategory.PISTOL:
				view = "pistolTab";
				break;
			case GearItem.GearItemCategory.SMG:
				view = "smgTab";
				break;
			case GearItem.GearItemCategory.ASSAULT_RIFLE:
				view = "assaultRifleTab";
				break;
			}

			EquipmentManager.Instance.itemToShow = weapons[0];
		}
	}

	/// <summary>
	/// Shows one weapon in the middle slot at height 70, with Collect relabelled to equip.
	/// </summary>
	public void SetGunReward(WeaponItem weapon)
	{
		this.collectButtonText.SetKey(Localization.Get("actionEquip"));

		var weaponReward = new BoxReward(weapon.defaultSkinSpriteName, weapon.gearName.ToUpper(), delegate {});
		SetRewards(weaponReward, null, null);
	}

	public void SaveGunRewardData(WeaponItem weapon)
	{
		// Stores 1 under the weapon's key in prefs, then equips it.
		ObscuredPrefs.SetInt(weapon.itemKey, 1);

		// The uzi goes to the pistol slot and the current secondary weapon moves to the weapon
		// slot. Any other reward takes the weapon slot, and the secondary moves to the pistol
		// slot.
		if (weapon.itemKey.Equals("uzi"))
		{
			PersistentDataAccessors.EquipItemToSlot("weapon", EquipmentManager.Instance.GetSecondaryWeapon().itemKey);
			PersistentDataAccessors.EquipItemToSlot("pistol", weapon.itemKey);
		}
		else
		{
			PersistentDataAccessors.EquipItemToSlot("pistol", EquipmentManager.Instance.GetSecondaryWeapon().itemKey);
			PersistentDataAccessors.EquipItemToSlot("weapon", weapon.itemKey);
		}
		Debug.Log("SetGunReward weaponName = " + weapon.name + " weaponUKey = " + weapon.itemKey);
	}

	/// <summary>
	/// Each non-null slot is made visible, takes its atlas and sprite from RewardSprite when one is
	/// set, gets its label and is sized by SetIconSize. Null slots are faded to alpha 0. The method
	/// ends by running CollectRewards.
	/// </summary>
	public void SetRewards(BoxReward middle = null, BoxReward left = null, BoxReward right = null)
	{
		if (middle != null)
		{
			this.middle = middle;
			MiddleRewardIcon.alpha = 1;
			MiddleRewardLabel.alpha = 1;
			if(middle.RewardSprite)
			{
				MiddleRewardIcon.atlas = middle.RewardSprite.atlas;
				MiddleRewardIcon.spriteName = middle.RewardSprite.spriteName;
			}
			MiddleRewardLabel.text = middle.RewardName;
			// A middle reward shown alone is drawn at height 70; otherwise it uses 50, like the
			// side slots.
			if (left == null && right == null)
			{
				SetIconSize(MiddleRewardIcon, middle.SpriteName, 70);
			}
			else
			{
				SetIconSize(MiddleRewardIcon, middle.SpriteName, 50);
			}
		}
		else
		{
			MiddleRewardIcon.alpha = 0;
			MiddleRewardLabel.alpha = 0;
		}
		if (left != null)
		{
			this.left = left;
			LeftRewardIcon.alpha = 1;
			LeftRewardLabel.alpha = 1;
			if(left.RewardSprite)
			{
				LeftRewardIcon.atlas = left.RewardSprite.atlas;
				LeftRewardIcon.spriteName = left.RewardSprite.spriteName;
			}
			LeftRewardLabel.text = left.RewardName;
			SetIconSize(LeftRewardIcon, left.SpriteName);
		}
		else
		{
			LeftRewardIcon.alpha = 0;
			LeftRewardLabel.alpha = 0;
		}
		if (right != null)
		{
			this.right = right;
			RightRewardIcon.alpha = 1;
			RightRewardLabel.alpha = 1;
			if(right.RewardSprite)
			{
				RightRewardIcon.atlas = right.RewardSprite.atlas;
				RightRewardIcon.spriteName = right.RewardSprite.spriteName;
			}
			RightRewardLabel.text = right.RewardName;
			SetIconSize(RightRewardIcon, right.SpriteName);
		}
		else
		{
			RightRewardIcon.alpha = 0;
			RightRewardLabel.alpha = 0;
		}
		CollectRewards();
	}

	/// <summary>
	/// Assigns the name and refreshes the AutoAtlas. MakePixelPerfect with free aspect then gives
	/// the native size. Switching to height-based aspect and setting the height scales the width to
	/// match, so a 200x100 sprite at size 50 becomes 100x50.
	/// </summary>
	private void SetIconSize(UISprite sprite, string spriteName, int size = 50)
	{
		var auto = sprite.GetComponent<AutoAtlas>();
		sprite.spriteName = spriteName;
		auto.Refresh();
		sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		sprite.MakePixelPerfect();
		sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		sprite.height = size;
	}

	/// <summary>
	/// Runs each stored slot's onCollect in left, middle, right order, skipping empty slots. The
	/// Set* methods here all pass empty delegates.
	/// </summary>
	public void CollectRewards()
	{
		if (this.left != null && this.left.onCollect != null)
		{
			this.left.onCollect();
		}
		if (this.middle != null && this.middle.onCollect != null)
		{
			this.middle.onCollect();
		}
		if (this.right != null && this.right.onCollect != null)
		{
			this.right.onCollect();
		}
	}

	public void PlayBoxOpenedSound()
	{
		this.audioSource.clip = this.boxOpenedSound;
		this.audioSource.Play();
	}

	/// <summary>
	/// Runs the next queued action if there is one, otherwise hides the popup.
	/// </summary>
	public void RankCheckBox()
	{
		if (RewardsController.RewardsSchedule.Count > 0)
		{
			instance.StartSchedule();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
