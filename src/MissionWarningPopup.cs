/*
 * Warns the player before a challenge mission about weapon power, and lets them play, upgrade the
 * weapon or open the armory. Show first asks the AbstractPopup base whether it may appear, passing
 * its arguments in an array that ShowDequeuedPopup later unpacks. It then stores the mission and
 * set, sets up buttons, icon and text for the popup type, rewires every button handler, plays the
 * intro, dispatches the show event and loads the weapon image. The play button leads to
 * PlayMission, which checks energy and then loads the mission after a delay. Hide plays the outro,
 * and OnOutroFinish reports to analytics, unregisters the popup and shows the next queued one.
 */
using UnityEngine;
using System;
using System.IO;
using EvtType = System.String;
using UnityHelpers;
using Galnovia.AnimEngine;

public class MissionWarningPopup : AbstractPopup {
	/// <summary>
	/// Both canPlay_* types show yellow power with the play button. Both must* types show red power
	/// with the red icon, "REQUIRED POWER" and no play button. canPlayUpgradeArmory is yellow but
	/// hides play, showing upgrade and the left arsenal button.
	/// </summary>
	public enum PopupType {
		canPlay_upgrade,
		canPlay_armory,
		mustUpgrade,
		mustBuyNewWeapon,
		canPlayUpgradeArmory
	}
	
	/// <summary>
	/// Replaced on every Show. The button handlers and PlayMission read these fields, so they act
	/// on the most recently shown mission.
	/// </summary>
	public ChallengeMission mission;
	public ChallengeMissionSet set;
	
    public static char sep = Path.AltDirectorySeparatorChar;
    /// <summary>
    /// With the '/' separator this yields "Prefabs/GUI/items/".
    /// </summary>
    public static string pathToNametags = "Prefabs" + sep + "GUI" + sep + "items" + sep;
	
	public UIText weaponDescription;
	public UIText warningDescription;
	public UIText recommendedPowerLabel;
	public UIText recommendedRequiredText;
	public UIText currentPowerLabel;
	public UILabel currentPowerTxt;
	public GameObject playButton;
	public GameObject upgradeButtonRight;
	public GameObject backButton;
	public GameObject arsenalShortLeftButton;
	public GameObject arsenalShortRightButton;
	public GameObject arsenalLongButton;
	public UISprite weaponIconPlaceholder;
	/// <summary>
	/// Width cap in pixels that LoadWeaponImage uses to scale the icon down.
	/// </summary>
	public int weaponIconMaxWidth = 357;
	public GameObject warningIcon;
	public GameObject warningRedIcon;
	public AnimationClip animationClip;
	public GunImagesCollection gunImages;
	/// <summary>
	/// Name reported to analytics on intro and outro. Each case in Show sets it, and the default
	/// case resets it.
	/// </summary>
	private String _currPopupName = "MissionWarningPopupNoName";
	
	public static String WARNING_POPUP_SHOW_EVENT = "warningPopupShowEvent";
	
	public void Show(PopupType popupType, ChallengeMission mission, ChallengeMissionSet set) {
		// if this popup is not allowed to be shown right now, skip it entierly
		if (!base.Show(false, new object[]{popupType, mission, set}))
			return;
		
		this.mission = mission;
		this.set = set;
		
		// Read once per Show, only for display. It is not compared with the mission's power here.
		int power = EquipmentManager.Instance.GetSecondaryWeaponPower();
		Color powerColor = Color.white;
		
		switch( popupType )
		{
		case PopupType.canPlay_upgrade:

			powerColor = (Color)PredefinedColor.GetColor(PredefinedColor.COLOR.YELLOW);
			upgradeButtonRight.SetActive(true);
			arsenalShortLeftButton.SetActive(false);
			arsenalShortRightButton.SetActive(false);
			arsenalLongButton.SetActive(false);
			playButton.SetActive(true);

			warningRedIcon.SetActive(false);
			warningIcon.SetActive(true);
			
			recommendedRequiredText.text = "RECOMMENDED POWER";
			warningDescription.text = "This mission will be hard without the\nrecommended weapon power.\nYou should upgrade.";
			_currPopupName = "recommendUpgradePopup";
			break;
		case PopupType.canPlay_armory:

			powerColor = (Color)PredefinedColor.GetColor(PredefinedColor.COLOR.YELLOW);
			upgradeButtonRight.SetActive(false);
			arsenalShortLeftButton.SetActive(false);
			arsenalShortRightButton.SetActive(true);
			arsenalLongButton.SetActive(false);
			playButton.SetActive(true);

			warningRedIcon.SetActive(false);
			warningIcon.SetActive(true);
			
			recommendedRequiredText.text = "RECOMMENDED POWER";
			warningDescription.text = "This mission will be hard without the\nnew recommended weapon.\nYou should upgrade.";
			_currPopupName = "recommendNewWeaponPopup";
			break;
		case PopupType.mustUpgrade:

			powerColor = (Color)PredefinedColor.GetColor(PredefinedColor.COLOR.RED);
			upgradeButtonRight.SetActive(true);
			arsenalShortLeftButton.SetActive(true);
			arsenalShortRightButton.SetActive(false);
			arsenalLongButton.SetActive(false);
			playButton.SetActive(false);

			warningRedIcon.SetActive(true);
			warningIcon.SetActive(false);
			
			recommendedRequiredText.text = "REQUIRED POWER";
			warningDescription.text = "This mission requires better weapon power.\nEither upgrade your current weapon or buy a new one.";
			_currPopupName = "requiredUpgradePopup";
			break;
		case PopupType.mustBuyNewWeapon:

			powerColor = (Color)PredefinedColor.GetColor(PredefinedColor.COLOR.RED);
			upgradeButtonRight.SetActive(false);
			arsenalShortLeftButton.SetActive(false);
			arsenalShortRightButton.SetActive(false);
			arsenalLongButton.SetActive(true);
			playButton.SetActive(false);

			warningRedIcon.SetActive(true);
			warningIcon.SetActive(false);
			
			recommendedRequiredText.text = "REQUIRED POWER";
			warningDescription.text = "This mission requires better weapon power.\nYou need to buy a new weapon.";
			_currPopupName = "requiredNewWeaponPopup";
			break;
		case PopupType.canPlayUpgradeArmory:

			powerColor = (Color)PredefinedColor.GetColor(PredefinedColor.COLOR.YELLOW);
			upgradeButtonRight.SetActive(true);
			arsenalShortLeftButton.SetActive(true);
			arsenalShortRightButton.SetActive(false);
			arsenalLongButton.SetActive(false);
			playButton.SetActive(false);
			
			warningRedIcon.SetActive(false);
			warningIcon.SetActive(true);
			
			recommendedRequiredText.text = "RECOMMENDED POWER";
			warningDescription.text = "This mission will be hard without the\nrecommended weapon power.\nYou should upgrade.";
			_currPopupName = "recommendUpgradePopup";
			break;
		default:
			_currPopupName = "MissionWarningPopupNoName";
			break;
		}

		// Prefixes the number with a bracketed hex colour code so the label renders it tinted. For
		// example, a power of 120 in the mustUpgrade case shows as the red code followed by 120.
		currentPowerLabel.text = "[" + powerColor.ToHexString() + "]" + power;
		currentPowerTxt.color = powerColor;


		recommendedPowerLabel.text = mission.RecommendedWeaponPower.ToString();
		
		// Without a clip the intro is skipped and OnIntroFinish is not called, so the intro
		// analytics report happens only on the animated path.
		if (animationClip) {
			UIClipAnimation anim = gameObject.SafeComponent<UIClipAnimation>();
			// Hide uses the same clip and values but passes false as the last argument.
			anim.SetAnimationParams(animationClip, gameObject, 0f, 1.2f, true);
			anim.OnFinished = delegate {
				OnIntroFinish();
			}; 
			anim.Play();
		}
		
		// Clearing the handler before adding one stops repeated Show calls from stacking
		// delegates, so one click runs one action. Each button blinks first, and its action waits
		// in OnFinished until the blink ends.
		playButton.SafeComponent<UIButtonDelegate>().onClickHandler = null; playButton.SafeComponent<UIButtonDelegate>().onClickHandler += ()=>{
			UISpriteBlink anim = playButton.SafeComponent<UISpriteBlink>();
			anim.SetAnimationParams(null,0,0,false);
			anim.OnFinished = delegate {
				PlayMission();
			};
			anim.Play();
		};

		upgradeButtonRight.SafeComponent<UIButtonDelegate>().onClickHandler = null; upgradeButtonRight.SafeComponent<UIButtonDelegate>().onClickHandler += ()=>{
			UISpriteBlink anim = upgradeButtonRight.SafeComponent<UISpriteBlink>();
			anim.SetAnimationParams(null,0,0,false);
			anim.OnFinished = delegate {
				Hide();
				// Opens the upgrade panel for the current secondary weapon and switches the map to
				// the upgrade screen.
				WeaponUpgradePanel.ShowWeapon(EquipmentManager.Instance.GetSecondaryWeapon());
				UIMap.Show(UIMapScreens.upgradeBackToMap);
			};
			anim.Play();
		};
		
		arsenalShortLeftButton.SafeComponent<UIButtonDelegate>().onClickHandler = null; arsenalShortLeftButton.SafeComponent<UIButtonDelegate>().onClickHandler += ()=>{
			UISpriteBlink anim = arsenalShortLeftButton.SafeComponent<UISpriteBlink>();
			anim.SetAnimationParams(null,0,0,false);
			anim.OnFinished = delegate {
				Hide();
				// All three arsenal buttons do the same thing: hide, then open the armory with the
				// mission's recommended power.
				ShowArmoryTabButton.ShowFirstItemWithPower(mission.RecommendedWeaponPower);
			};
			anim.Play();
		};

		arsenalShortRightButton.SafeComponent<UIButtonDelegate>().onClickHandler = null; arsenalShortRightButton.SafeComponent<UIButtonDelegate>().onClickHandler += ()=>{
			UISpriteBlink anim = arsenalShortRightButton.SafeComponent<UISpriteBlink>();
			anim.SetAnimationParams(null,0,0,false);
			anim.OnFinished = delegate {
				Hide();
				ShowArmoryTabButton.ShowFirstItemWithPower(mission.RecommendedWeaponPower);
			};
			anim.Play();
		};

		arsenalLongButton.SafeComponent<UIButtonDelegate>().onClickHandler = null; arsenalLongButton.SafeComponent<UIButtonDelegate>().onClickHandler += ()=>{
			UISpriteBlink anim = arsenalLongButton.SafeComponent<UISpriteBlink>();
			anim.SetAnimationParams(null,0,0,false);
			anim.OnFinished = delegate {
				Hide();
				ShowArmoryTabButton.ShowFirstItemWithPower(mission.RecommendedWeaponPower);
			};
			anim.Play();
		};

		backButton.SafeComponent<UIButtonDelegate>().onClickHandler = null; backButton.SafeComponent<UIButtonDelegate>().onClickHandler += ()=>{
			UISpriteBlink anim = backButton.SafeComponent<UISpriteBlink>();
			anim.SetAnimationParams(null,0,0,false);
			anim.OnFinished = delegate {
				Hide();
			};
			anim.Play();
		};

		// Activated only after all handlers are wired.
		gameObject.SetActive (true);
		
		Evt.Dispatch(WARNING_POPUP_SHOW_EVENT);	 
		
		LoadWeaponImage();
	}
	
	/// <summary>
	/// Looks up the gun prefab by the equipped secondary weapon's item key and copies its sprite
	/// name into the placeholder. It refreshes the atlas and sets native size, then scales
	/// proportionally when too wide. Multiplying before dividing keeps integer precision: for
	/// 500x200 and a max of 357, height becomes 71400/500 = 142 and width 357.
	/// </summary>
	void LoadWeaponImage() {
		GameObject gunObj = gunImages.GetItemByKey(EquipmentManager.Instance.GetSecondaryWeapon().itemKey);
		UISprite gunSprite = gunObj.GetComponent<UISprite>();
		weaponIconPlaceholder.spriteName = gunSprite.spriteName;
		weaponIconPlaceholder.GetComponent<AutoAtlas>().Refresh();
		weaponIconPlaceholder.MakePixelPerfect();
		if (weaponIconPlaceholder.width > weaponIconMaxWidth) {
			weaponIconPlaceholder.height = weaponIconPlaceholder.height * weaponIconMaxWidth / weaponIconPlaceholder.width;
			weaponIconPlaceholder.width = weaponIconMaxWidth;
		}
	}
	
	public void PlayMission() {
		// Built here but run only if the energy check passes, after the delay. Energy is spent
		// inside it, not at click time.
		Call.Delegate onInitiation = new Call.Delegate(() => {
			DailyChallengeController.UseEnergy(mission.energyRequired);
			ChallengeBalance.instance.LoadChallenge(mission, set);

            if (ScoreManager.Instance != null)
                ScoreManager.Instance.Reset(false);

			UserPreferences.SelectedCheckpointName = mission.checkpointName;
			UserPreferences.ChallengeMissionLevelName = mission.sceneName;
			
			UserPreferences.UseAssetBundle = true;


			// On a first play of missions with index 3, 4 or 5, the best weapon goes into the
			// "weapon" slot. The second best goes into "pistol" only when one exists.
			if (!mission.HasAlreadyFinishedMission)
			{
				if (mission.missionIndex == 3 || mission.missionIndex == 4 || mission.missionIndex == 5)
				{
					PersistentDataAccessors.EquipItemToSlot ("weapon", EquipmentManager.GetBestWeapon().itemKey);
					if (EquipmentManager.GetSecondBestWeapon() != null)
						PersistentDataAccessors.EquipItemToSlot ("pistol", EquipmentManager.GetSecondBestWeapon().itemKey);
				}
			}

			SceneLoader.Instance.LoadScene(mission.sceneName);
			// Level type for analytics: 1 for specOp, 2 for primary, 0 for any other type.
			int lvlType = 0;
			// Selects the analytics level type from the mission type before the level event is
			// sent.
			if (mission.missionType == ChallengeMission.Type.specOp)
				lvlType = 1;
			else if (mission.missionType == ChallengeMission.Type.primary)
				lvlType = 2;
			GameEventCollection.LevelEvent(lvlType, mission.missionIndex.ToString(), 0);
		});

		// Energy must be at least the requirement. With 2 energy and 3 required, the
		// not-enough-energy popup appears and nothing loads.
		if (DailyChallengeController.GetCurrentEnergy() < mission.energyRequired)
		{
			NotEnoughEnergyPopup.Instance.Show(mission.energyRequired);
		}
		else 
		{
			// Menu input is blocked for the delay so no other action runs before the mission
			// starts.
			MenuScreenBlocker.Block();
			Delayed.Call(1, onInitiation, null);
		}
	}
	
	/// <summary>
	/// Deactivation and OnOutroFinish wait for the outro clip when one is assigned; otherwise they
	/// happen at once.
	/// </summary>
	public override void Hide() {
		if (animationClip) {
			UIClipAnimation anim = gameObject.SafeComponent<UIClipAnimation>();
			anim.SetAnimationParams(animationClip, gameObject, 0f, 1.2f, false);
			anim.OnFinished = delegate {
				gameObject.SetActive(false);
				OnOutroFinish();
			};
			
			anim.Play();
		}else {
			gameObject.SetActive(false);
			OnOutroFinish();
		}
	}

	protected override void OnIntroFinish() {
		ReportPopupToAnalytics(_currPopupName);
	}
	
	protected override void OnOutroFinish() {
		ReportPopupClosedToAnalytics(_currPopupName);
		UnregisterThisPopupDisplayed();
		// Runs only after this popup unregisters, so the next queued popup is not blocked by this
		// one.
		ShowQueuedPopupIfNeeded();
	}

	protected override void ShowDequeuedPopup(object[] showParams) {
		// Only a three-element array replays the popup; anything else is ignored.
		if (showParams != null && showParams.Length == 3) {
			Show((PopupType)showParams[0], (ChallengeMission)showParams[1], (ChallengeMissionSet)showParams[2]);
		}
	}	
}
