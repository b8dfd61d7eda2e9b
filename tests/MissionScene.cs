/*
 * Builds a whole playable mission from code, so tests can drive it the way a player would. Build
 * first runs BuildPersistent if no mission is set yet, then BuildLevel (path, stops, waves, enemy
 * prefabs), then BuildShared (player, pools, HUD, screens). Both scene roots stay inactive until
 * configure has run, so wake-up code only sees objects that are fully wired. BuildLevel reads
 * mission.checkpointName, so the mission has to be loaded before it runs. After Build, a test
 * steps the engine once, calls Go, and then uses NextEnemy and KillNextEnemy, which step the
 * engine until their conditions hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityHelpers;
using static Tests.GameTest;

namespace Tests
{
	/// <summary>
	/// Builds a mission as the game holds it: the persistent objects an earlier scene left
	/// (AndroidInfo, ChallengeTrialWeapon, ScoreManager, EquipmentManager, PersistentAssets,
	/// ChallengeBalance with the mission loaded as the briefing's Play does), the mission scene
	/// ("Levels": one path, a stop per wave, each wave one enemy prefab Enemy0.. walking in, shooting
	/// and standing) and SharedScene's objects (player with PlayerManager, PlayerHealth, PlayerWeapon,
	/// CameraController...; HUD under UIManager: swipe area, reload/zoom/knife/swap buttons, boosts,
	/// powerup button, guides, briefing, revive/result panels, ConfirmationPopup; bullet and drop pools).
	/// Data: src/Resources/Mission/ (set HARBOR: Mission1, Mission2, MissionBoss, spec op MissionDrops,
	/// survival SurvivalA/B; balances, tasks, weapons glock and ak-47, boosts, drop prefabs).
	/// Use: <c>var m = new MissionScene().Build(); Engine.Step(); m.Go(); m.KillNextEnemy();</c>
	/// Options before Build: missionPath, stops, enemyShoots, enemyBoss, tutorialPassed,
	/// survivalBriefing, leaveAfter, configure (inactive scene, before wake-up), configureEnemy.
	/// Helpers: NextEnemy(), KillNextEnemy(head), AimAt(enemy, head), Swipe(delta), Enemies(),
	/// static Obj/Add/Text/Template (and GameTest.Set) for more scene pieces.
	/// </summary>
	public class MissionScene
	{
		/// <summary>
		/// Resource path of the ChallengeMission to play; BuildPersistent loads it through Load,
		/// which throws if nothing is at that path.
		/// </summary>
		public string missionPath = "Worlds/Harbor/Harbor1";
		/// <summary>
		/// Number of stops after the start point; each stop gets its own wave with one enemy
		/// prefab. Stop i lies at z = 10·(i+1), so the default 2 gives stops at z 10 and z 20.
		/// </summary>
		public int stops = 2;
		/// <summary>
		/// Read only when MakeEnemyPrefab adds a fresh Enemy; a prefab that already carries one is
		/// returned untouched, so this flag does not change it.
		/// </summary>
		public bool enemyShoots = true;
		/// <summary>
		/// Copied into both Enemy.boss and Enemy.persistentBossHp on each newly set up enemy
		/// prefab.
		/// </summary>
		public bool enemyBoss = false;
		/// <summary>
		/// When true, BuildPersistent stores the completed tutorial step in ObscuredPrefs before
		/// loading anything else.
		/// </summary>
		public bool tutorialPassed = true;
		/// <summary>Survival: the briefing is InGameWeaponTrialBriefing, rolling between glock and ak-47.</summary>
		public bool survivalBriefing = false;
		/// <summary>When above 0, each enemy leaves its path ("Disappear") after shooting this long.</summary>
		public float leaveAfter = 0f;
		/// <summary>
		/// Receives this MissionScene after BuildLevel and BuildShared, so it can reach levels,
		/// waves and drops before any component wakes. The drop test uses it to add a spawn set to
		/// waves[0].
		/// </summary>
		public Action<MissionScene> configure;
		/// <summary>Called with each stop's enemy prefab (Enemy0, Enemy1, ...) after it is made.</summary>
		public Action<int, GameObject> configureEnemy;

		/// <summary>
		/// Build only calls BuildPersistent while this is null, so assigning it beforehand skips
		/// every persistent object.
		/// </summary>
		public ChallengeMission mission;
		public ChallengeMissionSet set;
		public GameObject sharedRoot, playerContainer, player, playerBody, playerCamera, ui, hud, levels;
		public GameObject swipeArea, reloadButton, zoomButton, swapButton, knifeButton;
		public GuideManager guides;
		public BoostItemDisplay boostItems;
		public PowerupButton powerupButton;
		public ConfirmationPopup confirmation;
		public InGameWeaponTrialBriefing trialBriefing;
		public GameObject briefing, pauseMenu, revivePanel, finishedPanel, killedPanel, failedPanel, boostsRoot;
		public PlayerManager playerManager;
		public PlayerWeapon weapon;
		public PlayerHealth health;
		public CameraController cameraController;
		public UIManager uiManager;
		public EquipmentManager equipment;
		/// <summary>
		/// One prefab per stop, in stop order, so enemyPrefabs[i] belongs to waves[i].
		/// </summary>
		public readonly List<GameObject> enemyPrefabs = new List<GameObject>();
		public DroppedItemPool drops;
		/// <summary>
		/// The same wave objects that BuildLevel adds to the PathContainer's _waves, kept here so
		/// tests can add spawns to them.
		/// </summary>
		public readonly List<EnemyWave> waves = new List<EnemyWave>();

		/// <summary>
		/// Resources.Load yields null for a missing asset; throwing here names the path, so the
		/// failure shows up at the load and not as a later null dereference.
		/// </summary>
		static T Load<T>(string path) where T : UnityEngine.Object
		{
			T t = Resources.Load<T>(path);
			if (t == null)
			{
				throw new InvalidOperationException("missing resource " + path);
			}
			return t;
		}

		/// <summary>A scene object; a scene file holds empty arrays and lists where nothing is set.</summary>
		public static GameObject Obj(string name, GameObject parent, params Type[] components)
		{
			// Every object starts at the scene root or under the given parent; each component in
			// the list is added and then filled.
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				// With worldPositionStays false, the child keeps its identity local transform and
				// sits exactly at its parent.
				go.transform.SetParent(parent.transform, false);
			}
			foreach (Type t in components)
			{
				Fill(go.AddComponent(t));
			}
			return go;
		}

		/// <summary>A text as the scene holds it: a UILabel with UIText over it.</summary>
		public static UIText Text(string name, GameObject parent)
		{
			// The UILabel is added and filled first, so UIText is added to an object that already
			// holds the label it sits over.
			GameObject go = Obj(name, parent, typeof(UILabel));
			return Add<UIText>(go);
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			T c = go.AddComponent<T>();
			Fill(c);
			return c;
		}

		/// <summary>
		/// Walks from the object's own type up through its base types and stops before
		/// MonoBehaviour or ScriptableObject. On each level it looks only at that level's own
		/// fields (DeclaredOnly), which is how private base fields get reached. Each serializable
		/// field that is still null gets a value: a string becomes "", an array becomes zero-length
		/// with the right element type (a private [SerializeField] int[] turns into int[0]), and a
		/// List&lt;T&gt; becomes a new empty list. Fields of any other type stay null.
		/// </summary>
		public static void Fill(object c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A field is skipped if it is [NonSerialized], readonly, or private without
					// [SerializeField], since a scene file would not store it. It is also skipped
					// if it already has a value, so defaults set by field initializers are kept.
					if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField))) || f.GetValue(c) != null)
					{
						continue;
					}
					if (f.FieldType == typeof(string))
					{
						f.SetValue(c, "");
					}
					else if (f.FieldType.IsArray)
					{
						f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					}
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
					}
				}
			}
		}

		/// <summary>The persistent objects the menu leaves and the mission loaded as the briefing's Play does.</summary>
		public void BuildPersistent()
		{
			if (tutorialPassed)
			{
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(TutorialManager.TUTORIAL_STEP, (int)TutorialManager.TutorialState.stateTutorialCompleted);
			}
			// The mission has to be loaded here, because BuildLevel later copies its
			// checkpointName onto the start point.
			mission = Load<ChallengeMission>(missionPath);
			set = Load<ChallengeMissionSet>("Worlds/Harbor/Harbor");

			GameObject assets = Obj("PersistentAssets", null);
			// In Unity an inactive object does not wake its new components, so ranks is already
			// set when PersistentAssets wakes at the SetActive(true) below.
			assets.SetActive(false);
			PersistentAssets pa = Add<PersistentAssets>(assets);
			pa.ranks = Load<RanksDefinition>("Ranks");
			assets.SetActive(true);

			GameObject eq = Obj("EquipmentManager", null);
			// The same pattern as PersistentAssets: the collections and slot names are assigned
			// while the object is inactive, and it is activated only afterwards.
			eq.SetActive(false);
			equipment = Add<EquipmentManager>(eq);
			equipment.allAvailableInGameWeapons = Load<GearItemCollection>("Weapons/AllWeapons");
			// Loaded with Resources.Load directly, so if the powerups collection is missing the
			// field is left null and nothing is thrown.
			equipment.allAvailableInGamePowerups = Resources.Load<GearItemCollection>("Gear/Powerups");
			equipment.weaponSlotName = "weapon";
			equipment.handsSlotName = "hands";
			equipment.armorSlotName = "armor";
			eq.SetActive(true);

			AndroidHost.MUtils.Register();
			Obj("AndroidInfo", null, typeof(AndroidInfo));
			Obj("ChallengeTrialWeapon", null, typeof(ChallengeTrialWeapon));
			Obj("ScoreManager", null, typeof(ScoreManager));
			// The ScoreManager object was created on the line above; it is reset before any
			// mission play, so the kill counts the tests assert on begin from this build.
			ScoreManager.Instance.Reset(true);
			MonoSingleton<ChallengeBalance>.instance.LoadChallenge(mission, set);
		}

		/// <summary>Builds everything inactive, wires it as the scene files do, then wakes it up.</summary>
		public MissionScene Build()
		{
			if (mission == null)
			{
				BuildPersistent();
			}
			// Level before shared: both roots are built inactive and stay that way until after
			// configure.
			BuildLevel();
			BuildShared();
			if (configure != null)
			{
				configure(this);
			}
			// Levels are activated before SharedScene, so the level's components wake before the
			// player and HUD components do.
			levels.SetActive(true);
			sharedRoot.SetActive(true);
			// SharedScene runs after the scene's other scripts (execution order), once all exist.
			sharedRoot.AddComponent<SharedScene>();
			return this;
		}

		void BuildShared()
		{
			sharedRoot = Obj("SharedScene", null);
			// The shared root is kept inactive, so nothing below wakes while fields are still
			// being assigned.
			sharedRoot.SetActive(false);
			PlayerSoundSet sounds = Load<PlayerSoundSet>("Sounds/PlayerSounds");

			Obj("2D - UI", sharedRoot, typeof(AudioSource));
			playerContainer = Obj("Player container", sharedRoot, typeof(AudioSource), typeof(SetCameraControllerOwner), typeof(EnemySwapPrefabs));
			Obj("AmbientLoopSource", playerContainer, typeof(AudioSource));
			AmbientSoundManager ambient = Add<AmbientSoundManager>(playerContainer);
			// The component stays disabled, and each clip list it reads is given one clip.
			ambient.enabled = false;
			AudioClip clip = new AudioClip("ambient", 1f);
			// The lists are found by reflection from their public field names; each gets the same
			// one-second clip, so none of them is empty.
			foreach (string list in new[] { "gameAmbient", "gameAmbientAdditions", "metroAmbient", "metroAmbientAdditions", "menuMusic", "gameMusic", "missionComplete", "missionFailed", "terroristShout", "dogBark" })
			{
				((List<AudioClip>)typeof(AmbientSoundManager).GetField(list).GetValue(ambient)).Add(clip);
			}
			playerManager = Add<PlayerManager>(playerContainer);
			playerManager.enabled = false;
			playerManager.playerSoundSet = sounds;

			// The player: camera controller owner, tagged Player.
			player = Obj("Player", playerContainer);
			player.tag = "Player";
			playerCamera = Obj("Camera - Main", player, typeof(Camera));
			CameraZoomController zoom = Add<CameraZoomController>(playerCamera);
			playerBody = Obj("Player_model", player, typeof(AnimationStateController));
			Obj("hand", playerBody);
			// One child per weapon in AllWeapons, named by its itemKey and tagged "weapon". Its
			// sub-objects use names built from that key, for example "glock_bulletSource" holding
			// MuzzleFx/muzzle, and "glock_bulletSourceZoom".
			foreach (GearItem item in Load<GearItemCollection>("Weapons/AllWeapons").items)
			{
				GameObject w = Obj(item.itemKey, playerBody);
				w.tag = "weapon";
				GameObject source = Obj(item.itemKey + "_bulletSource", w);
				GameObject fx = Obj("MuzzleFx", source);
				Obj("muzzle", fx, typeof(ParticleEmitter));
				Obj(item.itemKey + "_bulletSourceZoom", w);
			}
			GameObject aim = Obj("AimSign", player);
			AimingUpgradeSet aimSet = Add<AimingUpgradeSet>(aim);
			aimSet.sightSizeCurve = new AnimationCurve();
			aimSet.movementSightSizeCurve = new AnimationCurve();
			// GameTest.Set assigns each sight part to the AimingUpgradeSet field with the same
			// name.
			foreach (string part in new[] { "left", "right", "top", "down", "center" })
			{
				Set(aimSet, part, Obj(part, aim, typeof(UISprite)));
			}
			GameObject syringe = Obj("Syringe", player);
			GameObject knife = Obj("Knife", player);
			GameObject knifeCollider = Obj("KnifeCollider", player, typeof(BoxCollider));

			Add<AudioSource>(player);
			Add<CameraShaker>(player);
			Add<Fx_MuzzleFlash>(player);
			Add<BloodDecals>(player);
			Add<Fx_GrenadeHit>(player);
			WeaponSkinEquipper skins = Add<WeaponSkinEquipper>(player);
			List<GameObject> weaponObjects = new List<GameObject>();
			// Only direct children of playerBody are visited, and only the "weapon"-tagged ones
			// are kept. That leaves out "hand", and the array keeps the AllWeapons order.
			foreach (Transform t in playerBody.transform)
			{
				if (t.gameObject.tag == "weapon")
				{
					weaponObjects.Add(t.gameObject);
				}
			}
			Set(skins, "go_weapons", weaponObjects.ToArray());
			CameraRecoil recoil = Add<CameraRecoil>(player);
			recoil.AimingUpgradeSet = aimSet;
			recoil.cameraZoomController = zoom;
			weapon = Add<PlayerWeapon>(player);
			// Set reaches fields that cannot be assigned directly; the public ones are assigned
			// plainly just below.
			Set(weapon, "cameraZoomControllers", new CameraZoomController[] { zoom });
			Set(weapon, "playerBody", playerBody);
			Set(weapon, "playerCamera", playerCamera.GetComponent<Camera>());
			Set(weapon, "aimSign", aim);
			Set(weapon, "playerSoundSet", sounds);
			Set(weapon, "projectileImpactAudioSource", player.GetComponent<AudioSource>());
			weapon.grenadeBone = Obj("GrenadeBone", player);
			// GrenadePrefab hands back the shared prefab asset, set up with HandGrenade the first
			// time it is requested.
			Set(weapon, "grenadePrefab", GrenadePrefab());
			weapon.syringeRenderer = syringe;
			weapon.knifeRenderer = knife;
			weapon.knifeCollider = knifeCollider;
			weapon.enabled = false;
			health = Add<PlayerHealth>(player);
			health.playerSoundSet = sounds;
			health.CameraControllerOwner = player;
			Add<OpenDiveController>(player);
			cameraController = Add<CameraController>(player);
			cameraController.playerWeapon = player;
			cameraController.playerWeaponComponent = weapon;
			cameraController.PlayerBody = playerBody;

			// Pools the shared scene holds.
			GameObject pools = Obj("Pools", sharedRoot);
			// Each bullet prefab is loaded through Template, so these are prefab assets and not
			// objects in the scene.
			BulletsPool bullets = Add<BulletsPool>(pools);
			bullets.enemyBulletPrefab = Template("EnemyBullet");
			bullets.playerBulletPrefab = Template("PlayerBullet");
			bullets.playerBulletPrefab_gold = Template("PlayerBulletGold");

			// Drops: a prefab per kind that enemies drop (DropItemComponent on their prefab).
			GameObject dropPool = Obj("DroppedItemPool", pools);
			drops = Add<DroppedItemPool>(dropPool);
			// The order matters to callers: index 1 is the coin prefab, which the spawn-set test
			// picks through droppedItemPrefabs[1]. Only the coin is marked magnetic.
			drops.droppedItemPrefabs = new DroppedItem[]
			{
				DropPrefab("DropMagnet", DroppableItemEnum.coin_vacuum, "Gear/coin_vacuum", false),
				DropPrefab("DropCoin", DroppableItemEnum.coin, "Gear/coin", true),
				DropPrefab("DropAk47", DroppableItemEnum.AK_47, "Weapons/ak-47", false),
				DropPrefab("DropMedkit", DroppableItemEnum.medikit, "Gear/medkit", false),
			};
			Add<CoinVacuumSettings>(player);

			// HUD and screens.
			ui = Obj("UI Root", sharedRoot);
			uiManager = Add<UIManager>(ui);
			hud = Obj("HUD", ui);
			boostsRoot = Obj("Boosts", hud);
			uiManager.hud = hud;
			uiManager.swipeHUDControls = Obj("SwipeControls", hud);
			swipeArea = Obj("SwipeArea", uiManager.swipeHUDControls, typeof(BoxCollider));
			Add<SwipeAreaButton>(swipeArea).CameraControllerOwner = player;
			reloadButton = Obj("ReloadButton", hud, typeof(BoxCollider));
			Add<ReloadOnClickButton>(reloadButton).weaponController = weapon;
			zoomButton = Obj("ZoomGuide", hud, typeof(BoxCollider));
			Add<SwitchZoomButton>(zoomButton).sprite = Add<UISprite>(Obj("ZoomSprite", zoomButton));
			knifeButton = Obj("KnifeButton", hud, typeof(BoxCollider));
			Add<UseKnifeButton>(knifeButton).weapon = weapon;
			swapButton = Obj("SwapWeapons", hud);
			SwapWeapons swap = Add<SwapWeapons>(swapButton);
			swap.playerWeapon = weapon;
			swap.colliderContainer = Add<UIButtonDelegate>(Obj("SwapCollider", swapButton, typeof(BoxCollider)));
			swap.topSlot = WeaponSlot("TopSlot", swapButton);
			swap.bottomslot = WeaponSlot("BottomSlot", swapButton);

			// Boosts: grenade, medkit and adrenaline buttons, and the powerup button with its choice popup.
			GameObject boostGo = Obj("BoostItems", boostsRoot);
			boostItems = Add<BoostItemDisplay>(boostGo);
			boostItems.grenadeItem = Load<GearItem>("Gear/grenade");
			boostItems.medkitItem = Load<GearItem>("Gear/medkit");
			boostItems.adrenilneItem = Load<GearItem>("Gear/adrenaline");
			// Each boost button gets a BoxCollider, a UIButtonDelegate and Count, GuideCount and
			// Radial children. Tests read the button's "Count" label. The fields are assigned by
			// name, so "grenade" fills grenadeDelegate, grenades, grenades_guide and
			// grenadesRadial.
			foreach (string b in new[] { "grenade", "medkit", "adrenaline" })
			{
				GameObject button = Obj(b + "Button", boostGo, typeof(BoxCollider));
				UIButtonDelegate del = Add<UIButtonDelegate>(button);
				UILabel label = Add<UILabel>(Obj("Count", button));
				UILabel guideLabel = Add<UILabel>(Obj("GuideCount", button));
				UISprite radial = Add<UISprite>(Obj("Radial", button));
				string prefix = b == "grenade" ? "grenade" : b == "medkit" ? "medkit" : "adrenaline";
				// The adrenaline delegate field is spelled adrenilneDelegate on BoostItemDisplay,
				// so that one name is special-cased.
				Set(boostItems, prefix == "adrenaline" ? "adrenilneDelegate" : prefix + "Delegate", del);
				Set(boostItems, prefix + "s", label);
				Set(boostItems, prefix + "s_guide", guideLabel);
				Set(boostItems, prefix + "sRadial", radial);
			}
			boostItems.adrenalineUseSound = Add<AudioSource>(boostGo);
			boostItems.medkitUseSound = Add<AudioSource>(Obj("MedkitSound", boostGo));

			GameObject powerupGo = Obj("PowerupButton", boostsRoot, typeof(BoxCollider));
			powerupButton = Add<PowerupButton>(powerupGo);
			// Each icon name is both the child object's name and the PowerupButton field that
			// receives its UISprite.
			foreach (string icon in new[] { "progressBar", "buyPowerupIcon", "immortalityIcon", "slowMotionIcon", "doubleDamageIcon", "unlimitedAmmoIcon", "cooldownIcon" })
			{
				Set(powerupButton, icon, Add<UISprite>(Obj(icon, powerupGo)));
			}
			powerupButton.powerupPopup = Obj("PowerupPopup", hud);
			// Each pair holds the popup child's name and the Gear resource key. A choice's click
			// calls UsePowerup with its own item and then hides the popup. Since C# 5, foreach
			// gives every iteration its own item variable, so each lambda keeps the item it was
			// built with.
			foreach (string[] key in new[] { new[] { "DieHard", "die_hard" }, new[] { "SlowMotion", "slowMotion" }, new[] { "MegaClip", "mega_clip" }, new[] { "AwesomeAmmo", "awesome_ammo" } })
			{
				GearItem item = Load<GearItem>("Gear/" + key[1]);
				UIButton choice = Add<UIButton>(Obj(key[0], powerupButton.powerupPopup, typeof(BoxCollider)));
				GameObject popup = powerupButton.powerupPopup;
				choice.onClick.Add(new EventDelegate(() => { powerupButton.UsePowerup(item); popup.SetActive(false); }));
			}
			// The popup starts hidden, so tests can read a visible popup as the result of tapping
			// the powerup button.
			powerupButton.powerupPopup.SetActive(false);

			GameObject confirmGo = Obj("ConfirmationPopup", ui);
			confirmation = Add<ConfirmationPopup>(confirmGo);
			confirmation.confirmButton = Obj("Confirm", confirmGo, typeof(BoxCollider), typeof(UISprite));
			confirmation.cancelButton = Obj("Cancel", confirmGo, typeof(BoxCollider), typeof(UISprite));
			confirmation.description = Text("Description", confirmGo);
			confirmation.price = Text("Price", confirmGo);
			confirmation.additionalInfo = Text("Info", confirmGo);
			confirmation.softCurrency = Obj("Coin", confirmGo);
			confirmation.hardCurrency = Obj("Eagle", confirmGo);
			confirmation.animationClip = new AnimationClip("popupIntro", 0.3f);
			// Every child of the popup starts inactive, so confirmButton.activeSelf only turns
			// true once the popup is actually shown.
			foreach (Transform child in confirmGo.transform)
			{
				child.gameObject.SetActive(false);
			}

			// In-mission guides: tips named after their keys under a GuideTip parent.
			GameObject guideRoot = Obj("Guides", hud);
			// The guides root stays inactive while its references are wired and is switched on at
			// the end of this block.
			guideRoot.SetActive(false);
			guides = Add<GuideManager>(guideRoot);
			GameObject tip = Obj("GuideTip", guideRoot);
			GuideTip guideTip = Add<GuideTip>(tip);
			guideTip.m_textLabel = Add<UILabel>(Obj("Text", tip));
			guideTip.m_tipSp = Add<UISprite>(Obj("TipSprite", tip));
			guideTip.m_block = Add<UISprite>(Obj("Block", tip));
			guideTip.closeTipBtn = Add<UIButtonDelegate>(Obj("Close", tip, typeof(BoxCollider)));
			guides.m_guideParentNode = tip;
			guides.m_zoomGuide = zoomButton;
			// Each guide object is named after the GuideManager's own key constant, read from the
			// instance just created.
			guides.m_changeBulletGuide = Obj(guides.GUIDE_KEY2, guideRoot);
			guides.m_swapWeaponGuide = Obj(guides.GUIDE_KEY4, guideRoot);
			guides.m_grenadeGuide = Obj(guides.GUIDE_KEY7, guideRoot);
			guides.m_addHpGuide = Obj(guides.GUIDE_KEY8, guideRoot);
			guides.m_analepticGuide = Obj(guides.GUIDE_KEY9, guideRoot);
			guides.m_knifeGuide = Obj(guides.GUIDE_KEY10, guideRoot);
			guides.m_fireButton = Obj("FireButton", hud, typeof(UISprite));
			guides.m_aimButton = Obj("AimButton", hud, typeof(UISprite));
			guides.m_zoom = zoomButton;
			guides.m_changeBullet = reloadButton;
			guideRoot.SetActive(true);

			pauseMenu = uiManager.pauseMenu = Obj("PauseMenu", ui);
			pauseMenu.SetActive(false);
			briefing = uiManager.inGameBriefing = Obj("InGameBriefing", ui);
			InGameBriefing brief = Add<InGameBriefing>(briefing);
			brief.missionName = Text("MissionName", briefing);
			brief.description = Text("Description", briefing);
			brief.okButton = Obj("OK", briefing, typeof(BoxCollider));
			briefing.SetActive(false);
			// In survival, the roulette briefing is built as well and then takes over both the
			// briefing field and uiManager.inGameBriefing. The plain InGameBriefing above stays in
			// the scene but is no longer referenced there.
			if (survivalBriefing)
			{
				GameObject roulette = Obj("InGameWeaponTrialBriefing", ui, typeof(Animator));
				roulette.SetActive(false);
				trialBriefing = Add<InGameWeaponTrialBriefing>(roulette);
				trialBriefing.survivalWeapons = new GearItem[] { Load<GearItem>("Weapons/glock"), Load<GearItem>("Weapons/ak-47") };
				// The two weapons get equal weights, so neither is favoured in the roll.
				trialBriefing.weaponChanceMultiplier = new int[] { 1, 1 };
				trialBriefing.playButton = Add<UIButtonDelegate>(Obj("Play", roulette, typeof(BoxCollider)));
				trialBriefing.changeWeaponButton = Add<UIButtonDelegate>(Obj("Change", roulette, typeof(BoxCollider)));
				UIAtlas atlas = Add<UIAtlas>(Obj("WeaponAtlas", ui));
				// Sprite names the icon may be switched to; the survival test checks
				// weaponIcon.spriteName against these two.
				atlas.spriteList = new List<UISpriteData>
				{
					new UISpriteData { name = "icon_glock", width = 200, height = 100 },
					new UISpriteData { name = "ak-47_jungle_sprite", width = 400, height = 100 },
				};
				GameObject icon = Obj("WeaponIcon", roulette);
				trialBriefing.weaponIcon = Add<UISprite>(icon);
				Add<AutoAtlas>(icon).atlases = new UIAtlas[] { atlas };
				foreach (string label in new[] { "weaponNameLabel", "weaponTierLabel", "firepowerLabel", "accuracyLabel", "firerateLabel", "clipSizeLabel", "reloadLabel" })
				{
					Set(trialBriefing, label, Add<UILabelExt>(Obj(label, roulette)));
				}
				briefing = uiManager.inGameBriefing = roulette;
			}
			revivePanel = uiManager.revivePanel = Obj("Revive", ui);
			revivePanel.SetActive(false);
			finishedPanel = uiManager.challengeFinishedPanel = Obj("ChallengeFinished", ui);
			finishedPanel.SetActive(false);
			// One object serves as both the killed panel and the killed-hostages panel.
			killedPanel = uiManager.killedPanel = uiManager.killedHostagesPanel = Obj("Killed", ui);
			killedPanel.SetActive(false);
			failedPanel = uiManager.missionFailedPanel = Obj("MissionFailed", ui);
			failedPanel.SetActive(false);
		}

		/// <summary>The hand grenade prefab: bodies do not fly here, so its blast reaches the stop's enemies.</summary>
		static GameObject GrenadePrefab()
		{
			// Template returns the loaded prefab asset itself, so setup done to it lasts. This
			// check makes later calls return the prefab as it is instead of adding a second
			// HandGrenade.
			GameObject g = Template("HandGrenade", typeof(Rigidbody));
			if (g.GetComponent<HandGrenade>() != null)
			{
				return g;
			}
			HandGrenade grenade = Add<HandGrenade>(g);
			// The blast comes 0.5 s after the throw, and ~0 sets every layer bit, so any layer
			// counts as an enemy layer. An enemy's firing point is 8 units past its stop (z+8),
			// which is well inside the 12-unit radius.
			grenade.explosionDelay = 0.5f;
			grenade.explosionRadius = 12f;
			grenade.damageMultiplier = 3f;
			grenade.enemyLayers = ~0;
			grenade.audioSource = Add<AudioSource>(Obj("Sound", g));
			grenade.smoke = Add<ParticleSystem>(Obj("Smoke", g));
			grenade.sparks = Add<ParticleEmitter>(Obj("Sparks", g));
			grenade.glow = Add<ParticleEmitter>(Obj("Glow", g));
			return g;
		}

		/// <summary>A dropped item prefab; coins are pulled in by the magnet (MagneticCoin).</summary>
		static DroppedItem DropPrefab(string name, DroppableItemEnum type, string item, bool magnetic)
		{
			GameObject g = Template(name, typeof(BoxCollider), typeof(Rigidbody), typeof(SimpleRotateItem));
			// As with GrenadePrefab, a DroppedItem already on the asset is reused rather than
			// added again.
			DroppedItem dropped = g.GetComponent<DroppedItem>() ?? Add<DroppedItem>(g);
			dropped.itemType = type;
			dropped.item = Load<GearItem>(item);
			// The drop's title is taken from its item's gearName.
			dropped.title = dropped.item.gearName;
			// Only magnetic drops get MagneticCoin, and only once, because the prefab asset can
			// come back already set up.
			if (magnetic && g.GetComponent<MagneticCoin>() == null)
			{
				Add<MagneticCoin>(g);
			}
			return dropped;
		}

		static GameWeaponSlot WeaponSlot(string name, GameObject parent)
		{
			GameObject go = Obj(name, parent, typeof(UIWidget));
			GameWeaponSlot slot = Add<GameWeaponSlot>(go);
			slot.ammoCounter = Add<UILabelExt>(Obj("Ammo", go));
			slot.weaponIcons = Obj("Icons", go);
			List<GameObject> icons = new List<GameObject>();
			// One icon per weapon, named by itemKey and listed in AllWeapons order inside the
			// BehaviorArray.
			foreach (GearItem item in Load<GearItemCollection>("Weapons/AllWeapons").items)
			{
				icons.Add(Obj(item.itemKey, slot.weaponIcons, typeof(UISprite)));
			}
			Add<BehaviorArray>(slot.weaponIcons).array = icons.ToArray();
			return slot;
		}

		/// <summary>A prefab (src/Resources/Mission/Prefabs/name.prefab, not in the scene) filled with its components.</summary>
		public static GameObject Template(string name, params Type[] components)
		{
			// Loads from "Prefabs/Mission/"+name and adds only the components that are missing, so
			// repeated calls never duplicate them. Callers receive the asset itself, not a copy
			// placed in the scene.
			GameObject go = Load<GameObject>("Prefabs/Mission/" + name);
			foreach (Type t in components)
			{
				if (go.GetComponent(t) == null)
				{
					Fill(go.AddComponent(t));
				}
			}
			return go;
		}

		/// <summary>An enemy prefab: body collider and head collider with EnemyPointer, shadow, shooting.</summary>
		public GameObject MakeEnemyPrefab(string name)
		{
			GameObject e = Template(name);
			// An already-built prefab is returned unchanged, so enemyBoss and enemyShoots from
			// this MissionScene are not applied to it. configureEnemy still runs on it in
			// BuildLevel.
			if (e.GetComponent<Enemy>() != null)
			{
				return e;
			}
			Enemy enemy = Add<Enemy>(e);
			enemy.hit = ScriptableObject.CreateInstance<AnimationMix>();
			enemy.shadow = Template("Shadow", typeof(Projector), typeof(EnemyShadowDisabler));
			enemy.boss = enemyBoss;
			enemy.persistentBossHp = enemyBoss;
			Add<AnimationStateController>(e);
			Add<SimpleHitController>(e);
			Add<Animation>(e);
			if (enemyShoots)
			{
				EnemyShooting shooting = Add<EnemyShooting>(e);
				shooting.bullet = Template("EnemyBulletPrefab");
			}
			// The body collider is on the enemy itself (a grenade's blast finds the Enemy there).
			BoxCollider body = Add<BoxCollider>(e);
			// The box covers y 0 to 2, centred at y 1, and the head sphere covers y 2.05 to 2.55.
			// AimAt's offsets of 1 and 2.3 aim at these two centres.
			body.center = new Vector3(0f, 1f, 0f);
			body.size = new Vector3(1f, 2f, 1f);
			e.tag = "Enemy";
			Add<EnemyPointer>(e).enemyPointer = enemy;
			GameObject head = Obj("Head", e, typeof(SphereCollider));
			head.tag = "EnemyHead";
			head.transform.localPosition = new Vector3(0f, 2.3f, 0f);
			head.GetComponent<SphereCollider>().radius = 0.25f;
			Add<EnemyPointer>(head).enemyPointer = enemy;
			Obj("bulletSpawnPoint", Obj("Gun_bone", e));
			return e;
		}

		/// <summary>
		/// The name set here is the one NextEnemy looks for ("Shoot" or "Stand") to tell that an
		/// enemy has reached its firing point.
		/// </summary>
		static EnemyCommandCustom Command(string name, params EnemyCommand[] children)
		{
			EnemyCommandCustom c = ScriptableObject.CreateInstance<EnemyCommandCustom>();
			c.name = name;
			c._commands = new List<EnemyCommand>(children);
			return c;
		}

		/// <summary>The mission scene: "Levels" with one path, a stop per wave, an enemy path per stop.</summary>
		void BuildLevel()
		{
			levels = Obj("Levels", null);
			levels.SetActive(false);
			GameObject level = Obj("Level_01", levels);
			PlayerPath path = Add<PlayerPath>(level);
			PathContainer container = Add<PathContainer>(level);
			// The container is initialised before any wave is added to its _waves.
			container.Init();
			path.startingPath = true;

			PlayerPoint start = ScriptableObject.CreateInstance<PlayerPoint>();
			start.container = path;
			// The start point lies at the origin, and the first stop is 10 units ahead along z.
			start.SetValues(Vector3.zero, 0f);
			start.startingPoint = true;
			// the mission's own checkpoint: the player's weapon waits for the briefing's Go
			start.checkpointName = mission.checkpointName;
			start.velocityToNext = 5f;
			path.PlayerPoints.Add(start);

			for (int i = 0; i < stops; i++)
			{
				// For example, with i = 1 the stop is at z = 20 and its enemy's waypoints are at z
				// = 28.
				float z = 10f * (i + 1);
				PlayerPoint stop = ScriptableObject.CreateInstance<PlayerPoint>();
				stop.container = path;
				stop.SetValues(new Vector3(0f, 0f, z), 0f);
				stop.velocityToNext = 5f;
				stop.rotationEnabled = true;
				stop.shootingEnabled = true;

				GameObject enemyPathGo = Obj("EnemyPath_" + i, level);
				EnemyPath enemyPath = Add<EnemyPath>(enemyPathGo);
				// The enemy walks in, starts shooting at the second point and stands there.
				EnemyCommandCustom walk = Command("Walk", ScriptableObject.CreateInstance<EnemyCommandWalk>());
				EnemyCommandCustom shoot = Command("Shoot", ScriptableObject.CreateInstance<EnemyCommandStartShooting>());
				// The stand delay is leaveAfter when that is set; otherwise it is 1000, which
				// keeps the enemy standing for the whole test.
				EnemyCommandCustom stand = Command("Stand", ScriptableObject.CreateInstance<EnemyCommandDelay>());
				((EnemyCommandDelay)stand._commands[0]).duration = leaveAfter > 0f ? leaveAfter : 1000f;
				// Only the walk waypoint is offset to x = 4, so the enemy walks in sideways to x =
				// 0. Four entries cover the longest command list.
				float[] xs = { 4f, 0f, 0f, 0f };
				// With leaveAfter 3 the enemy stands for 3 and then reaches "Disappear", which
				// destroys it. The boss test uses this before the boss comes back at the next
				// stop.
				EnemyCommandCustom[] cmds = leaveAfter > 0f
					? new[] { walk, shoot, stand, Command("Disappear", ScriptableObject.CreateInstance<EnemyCommandDestroy>()) }
					: new[] { walk, shoot, stand };
				for (int p = 0; p < cmds.Length; p++)
				{
					WayPoint wp = ScriptableObject.CreateInstance<WayPoint>();
					wp.container = enemyPath;
					// For stop 0 (z = 10), the waypoints are (4,0,18) for walking and (0,0,18) for
					// shooting, standing and, if present, disappearing.
					wp.Position = new Vector3(xs[p], 0f, z + 8f);
					wp.command = cmds[p];
					enemyPath.Points.Add(wp);
				}

				EnemyWave wave = ScriptableObject.CreateInstance<EnemyWave>();
				wave.name = "Wave_" + i;
				GameObject enemyPrefab = MakeEnemyPrefab("Enemy" + i);
				if (configureEnemy != null)
				{
					configureEnemy(i, enemyPrefab);
				}
				enemyPrefabs.Add(enemyPrefab);
				Spawn spawn = Spawn.InstantiateNew();
				spawn.prefab = enemyPrefab;
				spawn.spawnType = SpawnType.Enemy;
				spawn.path = enemyPathGo;
				wave.spawns.Add(spawn);
				container._waves.Add(wave);
				waves.Add(wave);
				// This link is what makes the stop's wave start when the player reaches it.
				stop.enemyWave = wave;
				path.PlayerPoints.Add(stop);
			}
		}

		/// <summary>The briefing's OK: hides the briefing and starts the player on the path.</summary>
		public void Go()
		{
			// Unity does not deliver SendMessage to inactive objects, so the briefing, and with it
			// its buttons, is activated before the click.
			briefing.SetActive(true);
			if (trialBriefing != null)
			{
				trialBriefing.playButton.SendMessage("OnClick");
				return;
			}
			briefing.GetComponent<InGameBriefing>().okButton.SendMessage("OnClick");
		}

		/// <summary>Waits until the player stands at a stop and an enemy of its wave has walked to its firing point.</summary>
		public Enemy NextEnemy()
		{
			Enemy enemy = null;
			// Since && binds tighter than ||, each name test carries its own null check. The enemy
			// is captured inside the lambda, so the value returned is the match found on the last
			// check, tried for at most 900 steps.
			Engine.StepUntil(() => !cameraController.currentlyNavigating && (enemy = Enemies().Find(e => e.currentCommand != null && e.currentCommand.name == "Shoot" || e.currentCommand != null && e.currentCommand.name == "Stand")) != null, 900);
			return enemy;
		}

		/// <summary>Aims at the next enemy and holds the fire button (PlayerWeapon.ShootStart, as the HUD's fire button calls it) until it falls.</summary>
		public Enemy KillNextEnemy(bool head = false)
		{
			Enemy enemy = NextEnemy();
			AimAt(enemy, head);
			// fire is pressed again whenever the weapon is ready (a reload ends a burst)
			Engine.StepUntil(() => { weapon.ShootStart(); return !enemy.alive; }, 300);
			weapon.ShootStop();
			return enemy;
		}

		/// <summary>Enemies alive on their paths.</summary>
		public List<Enemy> Enemies()
		{
			List<Enemy> list = new List<Enemy>();
			foreach (Enemy e in UnityEngine.Object.FindObjectsOfType<Enemy>())
			{
				// Enemies that are inactive in the hierarchy or no longer alive are left out.
				if (e.gameObject.activeInHierarchy && e.alive)
				{
					list.Add(e);
				}
			}
			return list;
		}

		/// <summary>Swipes the camera onto the enemy's body (or head): NGUI's OnPress/OnDrag on the swipe area, then a frame.</summary>
		public void AimAt(Enemy enemy, bool head = false)
		{
			Vector3 target = enemy.transform.position + new Vector3(0f, head ? 2.3f : 1f, 0f);
			// DeltaAngle gives the signed shortest turn, between -180 and 180 degrees, and
			// dividing by the sensitivity turns degrees into swipe pixels. For example, with yaw
			// at 350 and target at 10 the turn is 20°, and with a sensitivity of 2 that becomes a
			// 10-pixel horizontal swipe. The pitch difference is negated for the vertical part.
			Vector3 want = Quaternion.LookRotation(target - playerCamera.transform.position).eulerAngles;
			Vector3 have = player.transform.rotation.eulerAngles;
			float sensitivity = UserPreferences.SwipeSensitivity;
			Swipe(new Vector2(Mathf.DeltaAngle(have.y, want.y) / sensitivity, -Mathf.DeltaAngle(have.x, want.x) / sensitivity));
		}

		/// <summary>A swipe on the swipe area (pixels), then a frame.</summary>
		public void Swipe(Vector2 delta)
		{
			// Pressed, dragged, one frame stepped, then released, so the drag is handled while the
			// press is still held.
			swipeArea.SendMessage("OnPress", true);
			swipeArea.SendMessage("OnDrag", delta);
			Engine.Step();
			swipeArea.SendMessage("OnPress", false);
		}
	}
}
