/*
 * Drives the player's first-person weapon: hitscan firing, reloading, aiming, two-phase weapon
 * switching, and timed grenade, syringe and knife actions. Public action methods check the
 * combined State flags and then start the action, queue it or refuse it. Update advances the
 * highest-priority timed action. When no timed action or due continuous fire applies, it runs one
 * queued action per frame. Weapon data, the weapon object in hand and each weapon's clip state
 * come from a Weaponry built in Awake from the equipment slots. A shot casts one ray per pellet,
 * applies predicted damage at once, and plays hit effects after a delay equal to the bullet's
 * flight time.
 */
using System;
using UnityEngine;
using UnityHelpers;
using System.Collections;
using System.Collections.Generic;
public class PlayerWeapon : MonoBehaviour
{
	/// <summary>
	/// Bit flags combined in _state, so several can be set at once; during the hide half of a
	/// switch both Switching and SwitchingFirstPhase are set. The same values are used as
	/// action-queue entries, where only Reloading, SingleShot, Switching and Zooming are acted on.
	/// </summary>
	[FlagsAttribute]
	public enum State
	{
		None = 0,
		Reloading = 1 << 0,
		SingleShot = 1 << 1,
		ContinousShooting = 1 << 2,
		Switching = 1 << 3,
		SwitchingFirstPhase = 1 << 4,
		Zooming = 1 << 5,
		ThrowingGrenade = 1 << 6,
		UsingSyringe = 1 << 7,
		UsingKnife = 1 << 8
	}

	/// <summary>
	/// Event names sent through Evt: WEAPON_SWITCH carries the new weapon's item key,
	/// TARGETTING_ENEMY a bool, and the other two no payload.
	/// </summary>
	public struct Events
	{
		public const string WEAPON_SWITCH = "PlayerWeapon.WeaponSwitch";

		public const string TARGETTING_ENEMY = "PlayerWeapon.TargettingEnemy";

		public const string SHOT_MISSED = "PlayerWeapon.ShotMissed";

		public const string EXPLODING_OBJECT_HIT = "PlayerWeapon.ExplodingObjectHit";
	}

	/// <summary>
	/// SetAnimation maps each value to an action string on the animation controller; idle is also
	/// the blend target for aiming in and out.
	/// </summary>
	private enum WeaponAnim
	{
		idle,
		startShoot,
		reload,
		hideWeapon,
		showWeapon,
		throwGrenade,
		useSyringe,
		useKnife
	}
	/// <summary>
	/// Update advances these stages against _timeSinceThrowingStart: spawn at 0.3 s, release at 0.5
	/// s, finish at 1 s.
	/// </summary>
	private enum GrenadeState
	{
		waitForInstantiatie,
		waitForDetach,
		detached
	}
	/// <summary>
	/// Update advances these stages one per frame: weapon hidden at 0.3 s, a waiting step at 0.8 s,
	/// weapon shown and bullet time applied at 1.8 s, action finished at 2 s.
	/// </summary>
	private enum SyringeState
	{
		waitForWeaponDisable,
		waitForApplySlowMotion,
		waitForWeaponEnable,
		waitForAnimationFinished
	}
	/// <summary>
	/// The knife renderer and collider come on at 0.25 s, and the action ends at 1 s.
	/// </summary>
	private enum KnifeState
	{
		waitForKnifeEnable,
		waitForAnimationFinished
	}

	/// <summary>
	/// Combined action flags. IsState reads them and needs every bit of its argument; only SetState
	/// and ClearState change them.
	/// </summary>
	private PlayerWeapon.State _state;
	#region Inspector variables
	[SerializeField]
	private float headshotDamageMultiplier = 2f;
	[SerializeField]
	private CameraZoomController[] cameraZoomControllers;
	[SerializeField]
	private GameObject playerBody;
	[SerializeField]
	private Camera playerCamera;
	[SerializeField]
	private GameObject aimSign;
	[SerializeField]
	private PlayerSoundSet playerSoundSet;
	[SerializeField]
	private AudioSource projectileImpactAudioSource;
	[SerializeField]
	private GameObject grenadePrefab;
	/// <summary>
	/// Grenades spawn at this bone and stay parented to it until they are released.
	/// </summary>
	public GameObject grenadeBone;
	/// <summary>
	/// These props are hidden in Awake and shown only during their timed syringe or knife windows.
	/// </summary>
	public GameObject syringeRenderer;
	public GameObject knifeRenderer;
	public GameObject knifeCollider;
	#endregion
	#region Control variables
	/// <summary>
	/// Per-action timers. Each is reset to zero when its action starts and is advanced by Update
	/// only while that action's branch has priority.
	/// </summary>
	private float _timeSinceReloadStart;
	private float _timeSinceSwitchStart;
	private float _timeSinceZoomingStart;
	private float _timeSinceThrowingStart;
	private float _timeSinceUsingSyrineStart;
	private float _timeSinceUsingKnifeStart;
	/// <summary>
	/// Counts down every unpaused frame while positive, and continuous fire shoots only at zero or
	/// below. A shot sets it from the weapon's shootDelay; finishing a switch, reload, grenade,
	/// syringe or knife sets it from firstShootDelay.
	/// </summary>
	private float _timeLeftToNextShot;
	/// <summary>
	/// Seconds each boost has run, compared against the boost item's Duration.
	/// </summary>
	private float _megaClipElapsed;
	private float _awesomeAmmoElapsed;
	/// <summary>
	/// Clip count written while a mega clip runs. Shots still decrement it, and UpdateMegaClip
	/// restores the saved count when the boost ends.
	/// </summary>
	private const int INFINITY_BULLETS = 666777;
	private const float AIM_ANIM_TIME = 0.1f;
	/// <summary>
	/// SetCurrWeaponIndex keeps the weapon in hand at this position of _equippedWeapons.
	/// </summary>
	private const int CURR_WEAPON_INDEX = 0;
	private const float GRENADE_INSTANTIATE_DELAY = 0.3f;
	private const float GRENADE_DETACH_DELAY = 0.5f;
	private const float THROW_GRENADE_ANIM_TIME = 1f;
	private const float SLOWMOTION_WEAPON_DISABLE_DELAY = 0.3f;
	private const float APPLY_SLOWMOTION_DELAY = 0.8f;
	private const float SLOWMOTION_WEAPON_ENABLE_DELAY = 1.8f;
	private const float USE_SYRINGE_ANIM_TIME = 2f;
	private const float ENABLE_KNIFE_RENDERER_DELAY = 0.25f;
	private const float USE_KNIFE_ANIM_TIME = 1f;
	/// <summary>
	/// For each point of weapon power below the mission's recommendation, damage is multiplied by
	/// this factor again; see CurrentDamage.
	/// </summary>
	private const float totalPowerDiffrenceModifier = 0.7f;
	#endregion
	#region Cached components
	private AnimationStateController _animationController;
	private Fx_MuzzleFlash _muzzleFlash;
	private CameraRecoil _cameraRecoil;
	private PlayerBulletDecals _bulletDecals;
	private AimingUpgradeSet _aimSignComponent;
	private ScoreManager _scoreManager;
	private AudioSource _audioSource;
	private PlayerManager _playerManager;
	private Transform _playerCameraTransform;
	/// <summary>
	/// Pending call that clears SingleShot and idles the animation after a shot;
	/// CancelStopShootingAnimation aborts it when another action takes over.
	/// </summary>
	private Sequence _shotFinishDelayedCall;
	/// <summary>
	/// Pending delayed reload clip; CancelReloadSound aborts it before a new reload schedules its
	/// own and when the component is destroyed.
	/// </summary>
	private Sequence _reloadSoundDelayedCall;
	#endregion

	public void Awake () {

		// Only logs a missing zoom setup; CameraZoom would then have no controllers to drive.
		CheckInspectorReferences();

		_audioSource = gameObject.SafeComponent<AudioSource>();
		_bulletDecals = gameObject.GetComponent<PlayerBulletDecals>();
		_aimSignComponent = aimSign.GetComponent<AimingUpgradeSet>();
		_muzzleFlash = gameObject.GetComponent<Fx_MuzzleFlash>();
		_cameraRecoil = GetComponent<CameraRecoil>();
		_cameraRecoil.enabled = true;
		_scoreManager = ScoreManager.Instance;
		_animationController = playerBody.GetComponent<AnimationStateController>();
		_playerManager = PlayerManager.instance;
	    _playerCameraTransform = playerCamera.transform;
		CheckCachedComponents();

		// EnemyHitHelpers keeps these as static fields, so the last PlayerWeapon to run Awake is
		// the one it refers to.
		EnemyHitHelpers.playerCamera = playerCamera;
		EnemyHitHelpers.bloodDecals = gameObject.GetComponent<BloodDecals>();
		EnemyHitHelpers.playerWeapon = this;

		var equipmentMgr = EquipmentManager.Instance;

		// Slot order puts the secondary weapon at CURR_WEAPON_INDEX, so the Weaponry starts with
		// it in hand.
		_equippedWeapons = new List<int>(){ equipmentMgr.GetSecondaryWeaponIndex(), equipmentMgr.GetPrimaryWeaponIndex() };
	    _weaponry = new Weaponry(playerBody, equipmentMgr.GetAllAvailableWeapons(), _equippedWeapons[CURR_WEAPON_INDEX]);

		RegisterEvents();
		// Must come after the Weaponry exists, because it reads animationWeaponName for each
		// equipped index and asks the controller to drop every other weapon's animations.
		UnloadUnusedAnimations();
		GetComponent<WeaponSkinEquipper>().SetWeaponSkins();

		syringeRenderer.SetActive(false);
		knifeRenderer.SetActive(false);
		knifeCollider.SetActive(false);

		Debug.Log("cur player weapon name = " +gameObject.name);
	}

	#region Init

	void CheckInspectorReferences() {
		if (cameraZoomControllers == null || cameraZoomControllers.Length == 0)
			DDebug.LogError("Camera zoom controllers was not set.", LogTags.WEAPONS);
	}

	void CheckCachedComponents() { }

	/// <summary>
	/// Undoes Awake's event registration, aborts the pending shot-finish and reload-sound calls,
	/// ends any shot sound and tears down the Weaponry.
	/// </summary>
	void OnDestroy() {
		UnregisterEvents();
		CancelStopShootingAnimation();
		StopShootingSound();
		CancelReloadSound();

		if (_weaponry != null) 
			_weaponry.Destroy();
	}

	public void OnEnable() {
 		// Each enable starts idle with an empty queue, so any half-finished action and its queued
 		// follow-ups are dropped.
 		_state = PlayerWeapon.State.None;
		_actionsQueue = new Queue<PlayerWeapon.State>();
		// The slots are read again here, so a weapon equipped after Awake (the survival roll) is the
		// one in hand when the run starts.
		_equippedWeapons = new List<int>(){ EquipmentManager.Instance.GetSecondaryWeaponIndex(), EquipmentManager.Instance.GetPrimaryWeaponIndex() };
        // Also refreshes _isCurrentWeaponSpecial and moves this index to position 0 of the rebuilt
        // list.
        SetCurrWeaponIndex(_equippedWeapons[CURR_WEAPON_INDEX]);
		UpdateMuzzleFlash();
		ShowCurrWeapon();

        SetAnimation(WeaponAnim.idle, false);
	}

	#endregion
	#region Update

	/// <summary>
	/// At most one timed action advances per frame, in this priority: zoom, switch, reload,
	/// grenade, syringe, knife, then continuous fire. The queue runs only when none of these
	/// branches applies. SingleShot is not in the chain, so a queued action can run during a shot
	/// animation; an action that still finds a busy state is queued again.
	/// </summary>
	void Update () {

		// While paused nothing advances: the boost timers, the shot cooldown and every action
		// timer hold their values.
		if (_playerManager.paused)
			return;

		if (_awesomeAmmoItem != null)
			UpdateAwesomeAmmo();

		if (_megaClipItem != null)
			UpdateMegaClip();

		// The cooldown is only decremented while positive, so it can end slightly below zero;
		// ShootStart clamps that back to 0.
		if (_timeLeftToNextShot > 0) {
			_timeLeftToNextShot -= Time.deltaTime;
		}

		EditorInput();

        // The targeting ray is cast from the camera every frame, but the alert sign and
        // TARGETTING_ENEMY change only when the result flips.
        hitRay = new Ray(_playerCameraTransform.position, _playerCameraTransform.forward);

		// Every branch below overwrites this value; the stored _targetingEnemy is what detects a
		// change.
		isTargettingEnemy = _targetingEnemy;
		if (Physics.Raycast(hitRay, out hitInfo)) {
			collider = hitInfo.collider.gameObject;
			if (collider.tag == "Enemy" || collider.tag == "EnemyHead")
				isTargettingEnemy = true;
			else	
				isTargettingEnemy = false;
		}
		else {
			isTargettingEnemy = false;
		}

		if (isTargettingEnemy != _targetingEnemy) {
			_targetingEnemy = isTargettingEnemy;
			_aimSignComponent.Alert = _targetingEnemy;
			Evt<bool>.Dispatch(PlayerWeapon.Events.TARGETTING_ENEMY, _targetingEnemy);
		}

		if ((_state & PlayerWeapon.State.Zooming) == PlayerWeapon.State.Zooming) {
			_timeSinceZoomingStart += Time.deltaTime;
			if (_timeSinceZoomingStart > AIM_ANIM_TIME) {
				FinishZooming();
			}
		}
		else if ((_state & PlayerWeapon.State.Switching) == PlayerWeapon.State.Switching) {
			_timeSinceSwitchStart += Time.deltaTime;
			// Compared against the current weapon's switchTime. In phase one that is the outgoing
			// weapon. StartSwitchSecondPhase swaps weapons and resets the timer, so phase two uses
			// the incoming one. An outgoing 0.4 s and incoming 0.6 s give a 1.0 s switch.
			if (_timeSinceSwitchStart > _weaponry.CurrWeaponItem.switchTime) {
				if ((_state & PlayerWeapon.State.SwitchingFirstPhase) == PlayerWeapon.State.SwitchingFirstPhase) {
					StartSwitchSecondPhase();
				}
				else {
					FinishSwitch();
				}
			}
		}
		else if ((_state & PlayerWeapon.State.Reloading) == PlayerWeapon.State.Reloading) {
			_timeSinceReloadStart += Time.deltaTime;
			// Matches the reload animation, which Reload stretches to the same Cooldown.
			if (_timeSinceReloadStart > _weaponry.CurrWeaponItem.Cooldown) {
				FinishReload();
			}
		}
		else if ((_state & PlayerWeapon.State.ThrowingGrenade) == PlayerWeapon.State.ThrowingGrenade) {
			_timeSinceThrowingStart += Time.deltaTime;
			// The three stage checks are separate ifs, so one long frame can spawn the grenade and
			// release it together.
			if (grenadeState == GrenadeState.waitForInstantiatie && _timeSinceThrowingStart > GRENADE_INSTANTIATE_DELAY) {
				grenade = (Instantiate(grenadePrefab, grenadeBone.transform.position, Quaternion.identity) as GameObject).GetComponent<HandGrenade>();
				grenade.transform.parent = grenadeBone.transform;
				grenadeState = GrenadeState.waitForDetach;
			}
			// Release unparents the grenade and throws it along the camera's forward direction at
			// that moment, not at the moment the throw was requested.
			if (grenadeState == GrenadeState.waitForDetach && _timeSinceThrowingStart > GRENADE_DETACH_DELAY) {
				grenade.transform.parent = null;
				grenade.Throw(_playerCameraTransform.forward);
				grenadeState = GrenadeState.detached;
			}
			if (grenadeState == GrenadeState.detached && _timeSinceThrowingStart > THROW_GRENADE_ANIM_TIME) {
				FinishThrowingGrenade();
			}
		}
		else if ((_state & PlayerWeapon.State.UsingSyringe) == PlayerWeapon.State.UsingSyringe) {
			_timeSinceUsingSyrineStart += Time.deltaTime;
			// Unlike the grenade, these stages form an else-if chain, so each frame advances at
			// most one stage even after a long frame.
			if (syringeState == SyringeState.waitForWeaponDisable && _timeSinceUsingSyrineStart > SLOWMOTION_WEAPON_DISABLE_DELAY) {
				HideCurrWeapon();
				syringeRenderer.SetActive(true);
				syringeState = SyringeState.waitForApplySlowMotion;
			}
			else if (syringeState == SyringeState.waitForApplySlowMotion && _timeSinceUsingSyrineStart > APPLY_SLOWMOTION_DELAY) {
				// This stage only waits; slow motion is applied at the next stage.
				syringeState = SyringeState.waitForWeaponEnable;
			}
			else if (syringeState == SyringeState.waitForWeaponEnable && _timeSinceUsingSyrineStart > SLOWMOTION_WEAPON_ENABLE_DELAY) {
				ShowCurrWeapon();
				syringeRenderer.SetActive(false);
				// Bullet time starts at 1.8 s, after the weapon is back in hand, and is announced
				// with activateBonus.
				PlayerManager.instance.ApplyBulletTime(bulletTimeItem);
				Evt<GearItem>.Dispatch("activateBonus", bulletTimeItem);
				syringeState = SyringeState.waitForAnimationFinished;
			}
			else if (syringeState == SyringeState.waitForAnimationFinished && _timeSinceUsingSyrineStart > USE_SYRINGE_ANIM_TIME) {
				FinishUsingSyringe();
			}
		}
		else if ((_state & PlayerWeapon.State.UsingKnife) == PlayerWeapon.State.UsingKnife) {
			_timeSinceUsingKnifeStart += Time.deltaTime;
			// The collider is active only from 0.25 s until FinishUsingKnife at 1 s.
			if (knifeState == KnifeState.waitForKnifeEnable && _timeSinceUsingKnifeStart > ENABLE_KNIFE_RENDERER_DELAY) {
				knifeState = KnifeState.waitForAnimationFinished;
				knifeRenderer.SetActive(true);
                knifeCollider.SetActive(true);
			}
			else if (knifeState == KnifeState.waitForAnimationFinished && _timeSinceUsingKnifeStart > USE_KNIFE_ANIM_TIME) {
				FinishUsingKnife();
			}
		}
		else if ((_state & PlayerWeapon.State.ContinousShooting) == PlayerWeapon.State.ContinousShooting && _timeLeftToNextShot <= 0) {
           
			// A special weapon fires only when its controller's CanShoot is true. Otherwise the
			// cooldown stays at or below zero and the check repeats next frame.
			if (_isCurrentWeaponSpecial) 
            {
				if (_weaponry.CurrWeaponScpecialController.CanShoot) {
					Debug.Log("*************_isCurrentWeaponSpecial");
					Shoot();
				}
            }
			else {
				Debug.Log("*************_isCurrentWeaponSpecial1111111111");
				Shoot();
			}
		}
		else if (_actionsQueue.Count > 0) {
			// Runs one queued action, which may queue itself again if its preconditions still
			// fail.
			ExecuteEncueuedAction();
		}
	}

	#endregion
	#region AWP special sounds
	public void PlayerKillTauntSound() {
		// The sound set may return no taunt, and then nothing plays.
		var tauntSoundTemp = playerSoundSet.getKillTauntSound();
		if (tauntSoundTemp)
			_audioSource.PlayOneShot(tauntSoundTemp.clip, tauntSoundTemp.volume);
	}

	public void PlayerHeadshotTauntSound() {
		var tauntSoundTemp = playerSoundSet.getHeadshotTauntSound();
		if (tauntSoundTemp)
			_audioSource.PlayOneShot(tauntSoundTemp.clip, tauntSoundTemp.volume);
	}


    /// <summary>
    /// When an object is given, the metal clip plays on that object's audio source and also on the
    /// weapon's own source.
    /// </summary>
    public void PlayMetalHitSound(GameObject audioSourceObject = null)
    {
		var tempSound = playerSoundSet.GetMetalSound();
		if (tempSound) {
			if (audioSourceObject != null)
				audioSourceObject.SafeComponent<AudioSource>().PlayOneShot(tempSound);

			PlayHitSound(tempSound);
		}
    }

	public void PlayHitSound(AudioClip sound) {
		if (_audioSource != null && sound != null)
			_audioSource.PlayOneShot(sound);
	}
	#endregion
	#region Game Boosts

	/// <summary>
	/// Replaces any running awesome-ammo boost and restarts its timer; this method has no failure
	/// case.
	/// </summary>
	public bool ApplyAwesomeAmmo(AwesomeAmmoItem item) {
		_awesomeAmmoItem = item;
		_awesomeAmmoElapsed = 0;
		return true;
	}

	public bool ApplyMegaClip(MegaClipItem megaClip) {
		// The count is saved only when no mega clip is running, so stacking a second one keeps the
		// original count. With 7 left, two applications still restore 7.
		if (_megaClipItem == null)
			_previousBulletsLeft = _weaponry.CurrWeaponState.clipBulletsLeft;

		_megaClipItem = megaClip;
		_megaClipElapsed = 0;
		_weaponry.CurrWeaponState.clipBulletsLeft = INFINITY_BULLETS;
		
		return true;
	}

	public void SetPlayerBody(GameObject body) {
		playerBody = body;
	}
	#endregion
	#region Actions
	// ----------------------------------------
	// Actions
	// -----------------------
	#region Properties
	public int CurrentWeaponBulletsLeft {
		get {return _weaponry.CurrWeaponState.clipBulletsLeft;}
	}

	public int CurrentWeaponClipCapacity {
		get { return _weaponry.CurrWeaponItem.ClipCapacity; }
	}

	/// <summary>
	/// Scales weapon power against the mission's recommendation. At or below it the result is power
	/// × 0.7^difference: power 8 against 10 gives 8 × 0.49 = 3.92, and an exact match gives the
	/// power itself. Above it the result is a flat twice the recommendation, so 12 against 10 gives
	/// 20. With no current weapon the result is 0.
	/// </summary>
	public float CurrentDamage {
		get {
			if (_weaponry.CurrWeaponItem == null)
				return 0f;

			if (_weaponry.CurrWeaponItem.WeaponPower <= ChallengeBalance.instance.currentMission.RecommendedWeaponPower) {
				var difference = ChallengeBalance.instance.currentMission.RecommendedWeaponPower - _weaponry.CurrWeaponItem.WeaponPower;
				return _weaponry.CurrWeaponItem.WeaponPower * Mathf.Pow(totalPowerDiffrenceModifier, difference);
			}
			else
				return ChallengeBalance.instance.currentMission.RecommendedWeaponPower * 2;
		}
	}

    public float DamageMultiplayer
    {
        get
        {
            // The weapon item's damage field; Shoot does not read this property and uses
            // CurrentDamage instead.
            return _weaponry.CurrWeaponItem.damage;
        }
    }

	public float HeadshotDamageMultiplier {
		get { return headshotDamageMultiplier; }
	}

	public bool ContinousShooting {
		get { return IsState(PlayerWeapon.State.ContinousShooting); }
	}

	public bool IsInZoomMode {
		get { return _zoomMode; }
	}

	public WeaponItem CurrentWeapon {
		get {return _weaponry.CurrWeaponItem;}
	}

	public List<WeaponItem> EquippedWeaponsInOrder {
		// Returns the equipped weapons with the one in hand first, skipping indices that have no
		// item; the list is empty before the Weaponry exists.
		get {
			List<WeaponItem> items = new List<WeaponItem>();
			if (_weaponry != null && _equippedWeapons != null) {
				WeaponItem item;
				foreach (var i in _equippedWeapons) {
					item = _weaponry.GetWeaponItem(i);

					if (item != null)
						items.Add(item);
				}
			}
			return items;
		}
	}

	#endregion
	#region Actions - Enables
	// - Actions
	// -----------------------
	public bool ShootingEnabled {
		get {return _shootingEnabled;}
		set {_shootingEnabled = value;}
	}

	public bool RelaodingEanabled {
		get {return _reloadingEnabled;}
		set {_reloadingEnabled = value;}
	}

	public bool SwitchingEnabled {
		get {return _switchingEnabled;}
		set {_switchingEnabled = value;}
	}

	public bool ZoomingEnabled {
		get {return _zoomingEnabled;}
		set {_zoomingEnabled = value;}
	}

	public bool DecalsEnabled {
		get {return _decalsEnabled;}
		set {_decalsEnabled = value;}
	}

	public bool ParticlesEnabled {
		get {return _particlesgEnabled;}
		set {_particlesgEnabled = value;}
	}

	/// <summary>
	/// Every gate starts open. The EnableShooting and DisableShooting events also flip
	/// _shootingEnabled, which blocks Shoot, grenades, syringes, most knife uses and boost timers,
	/// but not ShootStart.
	/// </summary>
	bool _zoomingEnabled = true;
	bool _shootingEnabled = true;
	bool _reloadingEnabled = true;
	bool _switchingEnabled = true;
	bool _decalsEnabled = true;
	bool _particlesgEnabled = true;
	#endregion
	#region Actions - Zoom
	// - Actions
	// -----------------------
	public bool SetZoomMode(bool value) {
		// A request that matches the current aim mode succeeds at once without any state change.
		if (value == _zoomMode) {
			return true;
		}
		else if (IsState(PlayerWeapon.State.Zooming)) {
			// The first test already ruled out equality, so this returns false: a request made
			// during the 0.1 s aim transition is refused.
			return _zoomMode == value;
		}
		else if (IsState(PlayerWeapon.State.Reloading) ||
			IsState(PlayerWeapon.State.Switching) ||
			IsState(PlayerWeapon.State.SingleShot) ||
			IsState(PlayerWeapon.State.ThrowingGrenade) ||
			IsState(PlayerWeapon.State.UsingSyringe) ||
			IsState(PlayerWeapon.State.UsingKnife)) {
			// Zooming on -> Enqueue zooming off
			if (!value)
				EnqueueAction(PlayerWeapon.State.Zooming);
			// While another action runs, only aiming out is queued. The queued Zooming entry
			// toggles, which from aimed-in means out. Aiming in is dropped, yet the method returns
			// true.
			return true;
		}

		// Disabling zoom blocks only aiming in; aiming out still proceeds.
		if ( !_zoomingEnabled && value) {
			return false;
		}

		_zoomMode = value;
		_timeSinceZoomingStart = 0f;

		// Zooming makes ShootStart refuse and makes Reload and SwitchTo queue until Update clears
		// it after AIM_ANIM_TIME.
		SetState(PlayerWeapon.State.Zooming);
		SetAnimation(WeaponAnim.idle, _zoomMode, customBlendTime: AIM_ANIM_TIME);

		ShootStop();
		CancelStopShootingAnimation();

		CameraZoom(_zoomMode);
		UpdateAimSign();

		return true;
	}

	/// <summary>
	/// Reapplies the camera zoom for the current aim mode without touching state or animation,
	/// optionally snapping the controllers.
	/// </summary>
	public void ZoomCameraWithoutAiming(bool zoom = false, bool setInstantly = false) {
		CameraZoom(_zoomMode, setInstantly: setInstantly);
	}
	#endregion
	#region Actions - Shooting
	// - Actions
	// -----------------------
	public bool ShootStart() {
		// Refused during any other action. SingleShot is not checked, so fire can start while the
		// previous shot's animation plays. This only arms continuous fire; Update fires once the
		// cooldown reaches zero.
		if (IsState(PlayerWeapon.State.Reloading)	||
			IsState(PlayerWeapon.State.Switching) ||
			IsState(PlayerWeapon.State.Zooming) ||
			IsState(PlayerWeapon.State.ContinousShooting) ||
			IsState(PlayerWeapon.State.ThrowingGrenade) ||
			IsState(PlayerWeapon.State.UsingSyringe) ||
			IsState(PlayerWeapon.State.UsingKnife)) {
			Debug.Log("***************ShootStart return");
			return false;
		}

		// A slightly negative cooldown left by Update, such as -0.006 s, is clamped back to 0.
		_timeLeftToNextShot = _timeLeftToNextShot > 0 ? _timeLeftToNextShot : 0f;

		if (_isCurrentWeaponSpecial) {
			Debug.Log("***************_isCurrentWeaponSpecial");
			_weaponry.CurrWeaponScpecialController.OnShootingStart();
		}

		SetState(PlayerWeapon.State.ContinousShooting);
		StartShootingSound();
		return true;
	}

	public void ShootStop() {
		// The special controller is notified and the shot sound stopped only if continuous fire
		// was on; the flag is cleared either way.
		if (_isCurrentWeaponSpecial && IsState(PlayerWeapon.State.ContinousShooting))
			_weaponry.CurrWeaponScpecialController.OnShootingStop();

		if (IsState(PlayerWeapon.State.ContinousShooting))
			StopShootingSound();

		ClearState(PlayerWeapon.State.ContinousShooting);
	}

	public bool Reload() {
		// Returns false when reloading is disabled, the clip is full, or a reload is already
		// running or queued. Busy states queue the reload and return true.
		if (!_reloadingEnabled || _weaponry.CurrWeaponState.clipBulletsLeft == _weaponry.CurrWeaponItem.ClipCapacity)
			return false;

		if (IsState(PlayerWeapon.State.Reloading) || IsEnqueued(PlayerWeapon.State.Reloading)) {
			return false;
		}

		else if (IsState(PlayerWeapon.State.Switching) ||
				 IsState(PlayerWeapon.State.SingleShot) ||
				 IsState(PlayerWeapon.State.Zooming) ||
				 IsState(PlayerWeapon.State.ThrowingGrenade) ||
				 IsState(PlayerWeapon.State.UsingSyringe) ||
				 IsState(PlayerWeapon.State.UsingKnife)) {
			EnqueueAction(PlayerWeapon.State.Reloading);
			return true;
		}

		if (_zoomMode) {
			// When aimed in, the reload is queued first and then aiming out starts. Aiming out
			// sets Zooming, so the queued reload runs once that 0.1 s transition ends.
			EnqueueAction(PlayerWeapon.State.Reloading);
			SetZoomMode(false);
			return true;
		}

		_timeSinceReloadStart = 0;

		SetState(PlayerWeapon.State.Reloading);
		// The animation is stretched to Cooldown, the same span Update waits before FinishReload
		// refills the clip.
		SetAnimation(WeaponAnim.reload, _zoomMode, customDuration: _weaponry.CurrWeaponItem.Cooldown);

		if (_isCurrentWeaponSpecial)
			_weaponry.CurrWeaponScpecialController.OnReload ();

		ShootStop();
		CancelStopShootingAnimation();

		if (_weaponry.CurrWeaponItem.reloadSound) {
			// Any earlier pending reload sound is aborted, so two reload clips never overlap from
			// this method.
			CancelReloadSound();

			_reloadSoundDelayedCall = Delayed.Call(_weaponry.CurrWeaponItem.reloadSoundDelay, delegate() {
				_audioSource.PlayOneShot(_weaponry.CurrWeaponItem.reloadSound);
			});
		}
		return true;
	}

	public bool ThrowGrenade() {
		// A running reload does not block the throw. InteruptReloading cancels it and queues a
		// fresh reload if the clip is empty. When aimed in while idle, the aim-out sets Zooming,
		// which Update handles first, so the throw timeline starts after that 0.1 s.
		if (!ShootingEnabled ||
			IsState(PlayerWeapon.State.Switching) ||
			IsState(PlayerWeapon.State.SingleShot) ||
			IsState(PlayerWeapon.State.Zooming) ||
			IsState(PlayerWeapon.State.ThrowingGrenade) ||
			IsState(PlayerWeapon.State.UsingSyringe) ||
			IsState(PlayerWeapon.State.UsingKnife)) {
			return false;
		}
		
		SetZoomMode(false);
		_timeSinceThrowingStart = 0;
		grenadeState = GrenadeState.waitForInstantiatie;

		InteruptReloading(WeaponAnim.throwGrenade, true);

		SetState(PlayerWeapon.State.ThrowingGrenade);
		ShootStop();
		CancelStopShootingAnimation();
		return true;
	}

	public bool UseSyringe(BulletTimeItem bulletTimeItem) {
		// Same gate as ThrowGrenade; the bullet-time item is kept for Update to apply 1.8 s into
		// the sequence.
		if (!ShootingEnabled ||
			IsState(PlayerWeapon.State.Switching) ||
			IsState(PlayerWeapon.State.SingleShot) ||
			IsState(PlayerWeapon.State.Zooming) ||
			IsState(PlayerWeapon.State.ThrowingGrenade) ||
			IsState(PlayerWeapon.State.UsingSyringe) ||
			IsState(PlayerWeapon.State.UsingKnife)) {
			return false;
		}

		_timeSinceUsingSyrineStart = 0;
		syringeState = SyringeState.waitForWeaponDisable;
		this.bulletTimeItem = bulletTimeItem;

		InteruptReloading(WeaponAnim.useSyringe, true);

		SetState(PlayerWeapon.State.UsingSyringe);
		ShootStop();
		CancelStopShootingAnimation();
		return true;
	}

	public bool UseKnife() {
		// ShootingEnabled is not required while the guide manager's current key equals either of
		// the two guide keys compared here.
		if ((!ShootingEnabled && GuideManager.instance.getCurGuideKey() != GuideManager.instance.GUIDE_KEY10 && GuideManager.instance.getCurGuideKey() != GuideManager.instance.GUIDE_KEY12) ||
			IsState(PlayerWeapon.State.Switching) ||
			IsState(PlayerWeapon.State.SingleShot) ||
			IsState(PlayerWeapon.State.Zooming) ||
			IsState(PlayerWeapon.State.ThrowingGrenade) ||
			IsState(PlayerWeapon.State.UsingSyringe) ||
			IsState(PlayerWeapon.State.UsingKnife)) {
			return false;
		}

		_timeSinceUsingKnifeStart = 0;
		knifeState = KnifeState.waitForKnifeEnable;

		InteruptReloading(WeaponAnim.useKnife, true);

		SetState(PlayerWeapon.State.UsingKnife);
		ShootStop();
		CancelStopShootingAnimation();
		return true;
	}

	/// <summary>
	/// Switches between two weapons
	/// </summary>
    /// <returns><c>false</c> when it fails to switch weapons </returns>
	public bool Switch() {
		// Position 1 holds the weapon not in hand, because SetCurrWeaponIndex keeps the current
		// one at position 0.
		if (_equippedWeapons.Count < 2)
			return false;

		if (!SwitchTo(_equippedWeapons[1]))
			return false;

		// The items in the persistent weapon and pistol slots are swapped whenever SwitchTo
		// returns true, including when the switch was only queued.
		var pistol = PersistentDataAccessors.GetEquippedItemInSlot("weapon");
		var primary = PersistentDataAccessors.GetEquippedItemInSlot("pistol");

		PersistentDataAccessors.EquipItemToSlot("weapon", primary);
		PersistentDataAccessors.EquipItemToSlot("pistol", pistol);

		return true;
	}

	/// <summary>
	/// Switches to weapon directly.
	/// </summary>
	/// <returns><c>false</c> when weaponKey does not exist. </returns>
	/// <param name="weaponKey">Weapon key associated with gear item(weapon) in database</param>
	public bool SwitchTo(string weaponKey) {
		// Only converts the key to an index; SwitchTo(int) and IsWeaponIndexValid decide whether
		// it is usable.
		return SwitchTo(_weaponry.GetWeaponIndex(weaponKey));
	}

	/// <summary>
	/// Writes the weapon name, posture and action to the animation controller, then starts the
	/// blend; aim mode selects the crouch posture. customDuration applies only when positive, and a
	/// negative customBlendTime means the default 0.3 s blend. Reload, hide and show also reset the
	/// moving state to idle.
	/// </summary>
	void SetAnimation(WeaponAnim anim, bool isInZoomMode, float customDuration = -1f, float customBlendTime = -1f, bool rewindFadingOutAnimation = false) {
		_animationController.stateWeapon = _weaponry.CurrWeaponItem.animationWeaponName;
		_animationController.statePosture = isInZoomMode ? "crouch" : "stand";

		if (anim == WeaponAnim.idle) {
			_animationController.stateAction = "idle";
		} else if (anim == WeaponAnim.startShoot) {
			_animationController.stateAction = "shoot";
		} else if (anim == WeaponAnim.reload) {
			_animationController.stateAction = "reload";
			_animationController.stateMoving = "idle";
		} else if (anim == WeaponAnim.throwGrenade) {
			_animationController.stateAction = "throwItem";
		} else if (anim == WeaponAnim.useSyringe) {
			_animationController.stateAction = "useSyringe";
		} else if (anim == WeaponAnim.useKnife) {
			_animationController.stateAction = "useKnife";
		} else if (anim == WeaponAnim.hideWeapon) {
			_animationController.stateAction = "hideWeapon";
			_animationController.stateMoving = "idle";
		} else if (anim == WeaponAnim.showWeapon) {
			_animationController.stateAction = "showWeapon";
			_animationController.stateMoving = "idle";
		}

		if (customDuration > 0) {
			_animationController.SetCurrentLength(customDuration);
		}

		_animationController.SetCurrentAnim((customBlendTime < 0 ? .3f : customBlendTime), false, true, rewindFadingOutAnimation);
		_animationController.UpdateStates();
	}

	/// <summary>
	/// Plays a new action animation. If a reload was running, it is cancelled and its fading
	/// animation rewound, and a fresh reload is queued when the flag allows it and the clip is
	/// empty. A partly done reload gives no bullets, since only FinishReload refills the clip.
	/// </summary>
	void InteruptReloading(WeaponAnim newAnimState, bool enqueueReloadingWhenNoAmmo, float newAnimStateDuration = -1) {
		bool setNewAnimStateTimeToZero = false;
		
		if (IsState(PlayerWeapon.State.Reloading)) {
			ClearState(PlayerWeapon.State.Reloading);
			setNewAnimStateTimeToZero = true;
			
			if (enqueueReloadingWhenNoAmmo && _weaponry.CurrWeaponState.clipBulletsLeft <= 0) {
				EnqueueAction(PlayerWeapon.State.Reloading);
			}
		}
		
		SetAnimation(newAnimState, _zoomMode, customDuration: newAnimStateDuration, rewindFadingOutAnimation: setNewAnimStateTimeToZero);
	}
	#endregion
	#region Methods
	void CameraZoom(bool zoomIn, bool setInstantly = false) {
        // Every controller is re-enabled before its target is set, and with setInstantly each also
        // gets SetInstantly.
        foreach (var cameraZoomController in cameraZoomControllers) {
			cameraZoomController.enabled = true;
			cameraZoomController.ZoomEnabled = zoomIn;
			if (setInstantly) {
				cameraZoomController.SetInstantly();
			}
		}
	}
	
	void UpdateAimSign() {
		if (aimSign != null) {
			// The crosshair shows outside aim mode, and inside it only for weapons flagged
			// alwaysShowSign.
			aimSign.SetActive(!_zoomMode || CurrentWeapon.alwaysShowSign);
		} else {
			DDebug.LogWarning("Aim sign is null!!.", LogTags.WEAPONS);
		}
	}

    /// <summary>
    /// After validation, makes the index current in the Weaponry, refreshes the special-controller
    /// flag and moves the index to the front of _equippedWeapons, so [2, 5] with index 5 becomes
    /// [5, 2].
    /// </summary>
    bool SetCurrWeaponIndex(int index) {
	    if (!IsWeaponIndexValid(index)) {
			return false;
		}

		_weaponry.SetCurrWeapon(index);
	    if (_weaponry.CurrWeaponScpecialController != null)
        {
	    	_isCurrentWeaponSpecial = true;
		    _weaponry.CurrWeaponScpecialController.SetItem(_weaponry.CurrWeaponItem);
        }
	    else
        {
	    	_isCurrentWeaponSpecial = false;
        }

        // Now move weapon item's index to the first place in queue
        for (int i = 0; i < _equippedWeapons.Count; i++) {
            if (_equippedWeapons[i] == index)  {
                _equippedWeapons.RemoveAt(i);
            }
        }
        _equippedWeapons.Insert(0, index);

		return true;
    }

    bool IsWeaponIndexValid(int index) {
	    // The index must be known to the Weaponry and also equipped; only the second failure is
	    // logged.
	    if (!_weaponry.IsWeaponIdexValid(index))
            return false;

        if (!_equippedWeapons.Contains(index)) {
			DDebug.LogError("Attempt to use weapon index that is not currently equipped", LogTags.WEAPONS);
			return false;
		}

		return true;
    }

    /// <summary>
    /// Starts phase one of a switch: the hide animation runs over the outgoing weapon's switchTime,
    /// and a running reload is cancelled but not requeued. During a shot animation or aim
    /// transition the switch is queued. It is refused during a running or queued switch or a
    /// grenade throw.
    /// </summary>
    bool SwitchTo(int index) {
	    // Unless a switch is already running, the target is stored before the other checks, so a
	    // queued Switching entry later switches to the latest requested index.
	    if (!IsState(PlayerWeapon.State.Switching))
		    _switchingToIndex = index;

	    if (!_switchingEnabled) {
		    return false;
	    }

		if (IsState(PlayerWeapon.State.Switching) || IsEnqueued(PlayerWeapon.State.Switching) || IsState(PlayerWeapon.State.ThrowingGrenade)) {
			return false;
		}

		else if (IsState(PlayerWeapon.State.SingleShot) || IsState(PlayerWeapon.State.Zooming)) {
			EnqueueAction(PlayerWeapon.State.Switching);
			return true;
		}

		if (_zoomMode) {
			// When aimed in, the switch is queued and aiming out begins; the queued entry runs
			// after the 0.1 s transition.
			EnqueueAction(PlayerWeapon.State.Switching);
			SetZoomMode (false);
			return true;
		}

		if (!IsWeaponIndexValid(index)) {
			return false;
		}

		_timeSinceSwitchStart = 0;
		// Both flags are set; StartSwitchSecondPhase later clears only SwitchingFirstPhase, which
		// tells Update the second phase is running.
		SetState(PlayerWeapon.State.SwitchingFirstPhase);
	    SetState(PlayerWeapon.State.Switching);

		InteruptReloading(WeaponAnim.hideWeapon, false, newAnimStateDuration: _weaponry.CurrWeaponItem.switchTime);

		if (_isCurrentWeaponSpecial)
			_weaponry.CurrWeaponScpecialController.OnWeaponHide();

		ShootStop();
		CancelStopShootingAnimation();
		return true;
	}

	void UpdateMuzzleFlash() {
		// The muzzle flash must be repointed at the current weapon's effect after every weapon
		// change.
		_muzzleFlash.muzzleFx = _weaponry.CurrWeaponMuzzleFX;
		_muzzleFlash.SetReferences();
	}

	void ShowCurrWeapon() {
		// Does nothing while MakeWeaponsAndHandInvisible has hidden the weapon, so the syringe and
		// switch sequences cannot reveal it.
		if (_isMajorHidden)
			return;

		if (_weaponry.CurrWeaponGO != null)
			_weaponry.CurrWeaponGO.SetActive(true);
	}

	void HideCurrWeapon() {
		if (_weaponry.CurrWeaponGO != null)
			_weaponry.CurrWeaponGO.SetActive(false);
	}

	void UpdateAwesomeAmmo() {
		// Progress is sent as a fraction: a 10 s Duration with 2.5 s elapsed sends 0.25 on
		// "<itemKey>_timeUpdate". The timer holds while shooting is disabled or boosts are paused.
		// At Duration it sends "<itemKey>_end" and drops the item.
		if (ShootingEnabled && _awesomeAmmoItem != null && !_playerManager.boostsArePaused) {
			_awesomeAmmoElapsed += Time.deltaTime;
			Evt<float>.Dispatch(_awesomeAmmoItem.itemKey + "_timeUpdate", _awesomeAmmoElapsed/_awesomeAmmoItem.Duration);

			if (_awesomeAmmoElapsed >= _awesomeAmmoItem.Duration) {
				Evt.Dispatch(_awesomeAmmoItem.itemKey + "_end");
				_awesomeAmmoItem = null;
			}
		}
	}

	void UpdateMegaClip() {
		if (ShootingEnabled && _megaClipItem != null && !_playerManager.boostsArePaused) {
			_megaClipElapsed += Time.deltaTime;
			Evt<float>.Dispatch(_megaClipItem.itemKey + "_timeUpdate", _megaClipElapsed/_megaClipItem.Duration);

			if (_megaClipElapsed >= _megaClipItem.Duration) {
				Evt.Dispatch(_megaClipItem.itemKey + "_end");
				_megaClipItem = null;
				// The saved count is restored, and a reload starts at once if that count is zero.
				_weaponry.CurrWeaponState.clipBulletsLeft = _previousBulletsLeft;
				CheckForReloading();
			}
		}
	}

	void UnloadUnusedAnimations() {
		var names = new string[_equippedWeapons.Count];
		for ( int i = 0; i < names.Length; i++) {
			// Builds one name per equipped index, so each equipped index must resolve to an item
			// here.
			names[i] = _weaponry.GetWeaponItem(_equippedWeapons[i]).animationWeaponName;
		}

		_animationController.UnloadAnimationsExceptWeapons(names);
	}

	void StartSwitchSecondPhase() {
		// Phase two: the outgoing weapon is hidden, the target from _switchingToIndex becomes
		// current and the timer restarts for the show animation.
		if (_weaponry.CurrWeaponGO != null)
			HideCurrWeapon();

		if (!SetCurrWeaponIndex(_switchingToIndex))
			return;

		var weaponToShow = _weaponry.CurrWeaponItem;

		_timeSinceSwitchStart = 0f;

		// A running mega clip carries over: the incoming weapon's real count is saved and replaced
		// by INFINITY_BULLETS.
		if (_megaClipItem) {
			_previousBulletsLeft = _weaponry.CurrWeaponState.clipBulletsLeft;
			_weaponry.CurrWeaponState.clipBulletsLeft = INFINITY_BULLETS;
		}

		UpdateMuzzleFlash();
		ShowCurrWeapon();
		UpdateAimSign();
		CancelStopShootingAnimation();

		SetState(PlayerWeapon.State.Switching);
		ClearState(PlayerWeapon.State.SwitchingFirstPhase);
		SetAnimation(WeaponAnim.showWeapon, _zoomMode, customDuration: weaponToShow.switchTime);

		if (_isCurrentWeaponSpecial)
			_weaponry.CurrWeaponScpecialController.OnWeaponShow();

		// The newly drawn weapon is recorded with the score manager and its item key is broadcast.
		_scoreManager.WeaponUsed(_weaponry.CurrWeaponItem.gearName);

		Evt<string>.Dispatch(PlayerWeapon.Events.WEAPON_SWITCH, _weaponry.CurrWeaponItem.itemKey);
	}

	void FinishSwitch() {
		// Ends the switch with the new weapon's first-shot delay and reloads straight away if its
		// clip is empty.
		SetFirstShotDelay();
		ClearState(PlayerWeapon.State.Switching);
		SetAnimation(WeaponAnim.idle, _zoomMode);
		CheckForReloading();
	}

	void FinishReload() {
		// The clip is set to full capacity whatever it held, and the first-shot delay then holds
		// fire briefly.
		_weaponry.CurrWeaponState.clipBulletsLeft = _weaponry.CurrWeaponItem.ClipCapacity;
		SetFirstShotDelay();
		CancelStopShootingAnimation();
		_scoreManager.Reload();
		
		ClearState(PlayerWeapon.State.Reloading);
		SetAnimation(WeaponAnim.idle, _zoomMode, customBlendTime: AIM_ANIM_TIME);
	}

	void FinishThrowingGrenade() {
		SetFirstShotDelay();
		CancelStopShootingAnimation();
		
		ClearState(PlayerWeapon.State.ThrowingGrenade);
		SetAnimation(WeaponAnim.idle, _zoomMode, customBlendTime: AIM_ANIM_TIME);
	}

	void FinishUsingSyringe() {
		SetFirstShotDelay();
		CancelStopShootingAnimation();
		
		ClearState(PlayerWeapon.State.UsingSyringe);
		SetAnimation(WeaponAnim.idle, _zoomMode, customBlendTime: AIM_ANIM_TIME);
	}

	void FinishUsingKnife() {
		SetFirstShotDelay();
		CancelStopShootingAnimation();

		ClearState(PlayerWeapon.State.UsingKnife);
		SetAnimation(WeaponAnim.idle, _zoomMode, customBlendTime: AIM_ANIM_TIME);
		
		// The knife renderer and collider go off only here, so the collider stays live for the
		// whole window from 0.25 s to 1 s.
		knifeRenderer.SetActive(false);
		knifeCollider.SetActive(false);
	}

	void FinishZooming() {
		// Only the flag is cleared; the camera and animation were already driven by SetZoomMode.
		ClearState(PlayerWeapon.State.Zooming);
	}

	void Shoot() {
		Debug.Log("++++++++++++++++++===Shoot");
		// One trigger pull fires bulletsPerShot pellets. Each casts its own ray, spends a pooled
		// bullet and schedules delayed hit effects. Then SingleShot is set until the shot
		// animation ends.
		if (_shootingEnabled) {
			// A mega clip lets the shot through even at zero, and the count still drops from
			// INFINITY_BULLETS.
			if (_weaponry.CurrWeaponState.clipBulletsLeft > 0 || _megaClipItem != null) {
				_cameraRecoil.Shoot();

				foreach (var controller in cameraZoomControllers) {
					controller.ShakeFov();
				}

				_muzzleFlash.StartSingleShoot();
				
				_scoreManager.Shoot();
				
				_weaponry.CurrWeaponState.clipBulletsLeft -= 1;
				_timeLeftToNextShot = _weaponry.CurrWeaponState.shootDelay;
				_currWeaponSettings = _weaponry.CurrWeaponItem;
				
				// Weapons with single shot sounds play one random clip per shot; looped sounds are
				// started by StartShootingSound instead.
				if (_currWeaponSettings != null && _currWeaponSettings.shootSounds.Length > 0 && _currWeaponSettings.shootSoundIsSingle) {
					_audioSource.loop = false;
					_audioSource.PlayOneShot(_currWeaponSettings.shootSounds[UnityEngine.Random.Range(0, _currWeaponSettings.shootSounds.Length)]);
				}

				int hitCount = 0;
				var bulletCount = _currWeaponSettings.bulletsPerShot;
				for (int i = 0; i < bulletCount; i++) {
					Transform newBullet = null;
					// These two item keys use the gold bullet from the pool and, in
					// HitEnvironmentObjects, the gold hit particles.
					if (_weaponry.CurrWeaponItem.itemKey.Equals("dao12")||_weaponry.CurrWeaponItem.itemKey.Equals("minigun")) {
						newBullet = BulletsPool.instance.GetPlayerBullet_gold();
					} else {
						newBullet = BulletsPool.instance.GetPlayerBullet();
					}
					
					// Bullets start from the aim-mode muzzle point while aimed in and from the hip
					// muzzle point otherwise.
					if (_zoomMode) {
						newBullet.position = _weaponry.CurrWeaponBulletSourceZoom.transform.position;
					}
					else {
						newBullet.position = _weaponry.CurrWeaponBulletSource.transform.position;
					}
					if (i > 0) {
						// Pellets after the first get a wider spread plus a 0.03 floor. With
						// accuracyMin 60, accuracyMax 90, Recoil 0.5 and Accuracy 1: Lerp gives
						// 75, and 25 × 0.0007 + 0.03 = 0.0475 per axis. Mathf.Lerp clamps Recoil
						// to 0–1.
						var bulletSpread = (100 - Mathf.Lerp(CurrentWeapon.recoilParameters.accuracyMin, CurrentWeapon.recoilParameters.accuracyMax, _cameraRecoil.Recoil)) * 0.0007f * CurrentWeapon.Accuracy + 0.03f;

						hitRay = new Ray(playerCamera.transform.position, playerCamera.transform.forward + new Vector3(UnityEngine.Random.Range(-bulletSpread, bulletSpread), UnityEngine.Random.Range(-bulletSpread, bulletSpread), UnityEngine.Random.Range(-bulletSpread, bulletSpread)));
						
					}
					else {
						// The first pellet uses the tighter factor: with the same numbers, 25 ×
						// 0.0005 = 0.0125, then scaled by 1.03 to ±0.012875 per axis.
						var bulletSpread = (100 - Mathf.Lerp(CurrentWeapon.recoilParameters.accuracyMin, CurrentWeapon.recoilParameters.accuracyMax, _cameraRecoil.Recoil)) * 0.0005f * CurrentWeapon.Accuracy;

						hitRay = new Ray(playerCamera.transform.position, playerCamera.transform.forward + new Vector3(UnityEngine.Random.Range(-bulletSpread * 1.03f, bulletSpread * 1.03f), UnityEngine.Random.Range(-bulletSpread * 1.03f, bulletSpread * 1.03f), UnityEngine.Random.Range(-bulletSpread * 1.03f, bulletSpread * 1.03f)));
					}
					
					hitPosition = Vector3.zero;
					// 2 s is the flight time of a bullet that hits nothing. A hit replaces it with
					// distance × 0.01, so a 50 m hit takes 0.5 s.
					time = 2f;

					if (Physics.Raycast(hitRay, out hitInfo)) {
						// Found target
						hitCount += 1;
						collider = hitInfo.collider.gameObject;
						hitPosition = hitInfo.point;
						var lengthVector = hitPosition - playerCamera.transform.position; 
						time = lengthVector.magnitude * .01f;
						

						// Assigning damage to target
						if (collider.tag == "Enemy" || collider.tag == "EnemyHead") {
							// Damage goes into futureHp right away, while the visible hit reaction
							// waits for the bullet's flight time.
							enemy = null;
							var headShot = collider.tag == "EnemyHead";
							pointer = collider.GetComponent<EnemyPointer>();
							if (pointer != null) {
								enemy = pointer.enemyPointer;
							}
							else {
								DDebug.LogWarning("Enemy should have EnemyPointer script attached", LogTags.WEAPONS);
							}

							if (enemy != null && !enemy.Equals(null) && enemy.alive) {
								var damage = EnemyHitHelpers.ComputeDamage(CurrentDamage, headShot);

								// A headshot on an enemy with futureHelmet removes the helmet
								// instead of dealing damage.
								if (headShot && enemy.futureHelmet)
									enemy.futureHelmet = false;
								else
									enemy.futureHp -= damage;
	
								// The death event is sent as soon as predicted health reaches
								// zero, with the enemy's distance from this object, before the
								// delayed hit effects run.
								if (enemy.futureHp <= 0f) {
									Evt<Enemy, float>.Dispatch("enemyDie", enemy, Vector3.Distance(enemy.transform.position, transform.position));
								}
							}

						}

						// Copies for the delayed callbacks: collider, hitInfo and hitRay are
						// shared fields that the next pellet and Update's targeting raycast
						// overwrite before the callback runs.
						var tempCollider = collider;
						var tempHitInfo = hitInfo;
						var tempRay = hitRay;
						var tempPosition = hitPosition;
						var tempLength = lengthVector;
						var tempCurrentDamage = CurrentDamage;
						newBullet.LookAt (hitPosition);
						new MoveTo(hitPosition, time, worldPosition: false)
						.Start(newBullet.gameObject);
						// A single-bullet weapon uses the damage captured at shot time; the pellet
						// callbacks below read CurrentDamage when they run.
						if (bulletCount == 1) {
							Delayed
							.Call(time, delegate() {
								if (!HitInteractiveObjects(tempCollider, tempCurrentDamage, tempPosition, tempLength)) {
									HitEnvironmentObjects(tempCollider, tempCurrentDamage, tempHitInfo, tempRay, tempPosition, tempLength);
								}
							}, gameObject);
						}
						else {
							// Only the first pellet can produce environment sound, decals and
							// particles; later pellets only hit interactive objects.
							if (i == 0) {
								Delayed
								.Call(time, delegate() {
									if (!HitInteractiveObjects(tempCollider, CurrentDamage, tempPosition, tempLength)) {
										HitEnvironmentObjects(tempCollider, CurrentDamage, tempHitInfo, tempRay, tempPosition, tempLength);
									}
								}, gameObject);
							}
							else {
								Delayed
								.Call(time, delegate() {
									HitInteractiveObjects(tempCollider, CurrentDamage, tempPosition, tempLength);
								}, gameObject);
							}
						}	
						
					}
					else {
						// A miss sends the bullet 200 units along the ray over the default 2 s.
						newBullet.LookAt(playerCamera.transform.position + hitRay.direction * 200);
						LeanTween.move(newBullet.gameObject, playerCamera.transform.position + hitRay.direction * 200, time);
					}
				}

				// SingleShot makes Reload and SwitchTo queue and makes SetZoomMode queue only
				// aiming out, until the delayed call below clears it.
				SetState(PlayerWeapon.State.SingleShot);
				SetAnimation(WeaponAnim.startShoot, _zoomMode, customBlendTime: 0.033f);

				if (_isCurrentWeaponSpecial)
					_weaponry.CurrWeaponScpecialController.OnShoot();

				CancelStopShootingAnimation();
				
				// The idle transition is scheduled for the shot animation's length; any earlier
				// pending one was aborted just above.
				_shotFinishDelayedCall = Delayed.Call(_animationController.GetCurrentLength(), StopShootingAnimation, gameObject);
				
				// A miss is counted here only when no pellet's ray hit anything;
				// HitInteractiveObjects also counts misses for non-interactive targets.
				if (hitCount == 0) {
					_scoreManager.Miss();
					Evt.Dispatch(PlayerWeapon.Events.SHOT_MISSED);
				}
				CheckForReloading();
				return;
			}
		}
		
		// No shot was fired because shooting is disabled or the clip is empty without a mega clip.
		// ContinousShooting stays set, so Update retries each frame the cooldown is at or below
		// zero, unless a reload started here clears it through ShootStop.
		StopShootingSound();
		CheckForReloading();
		return;
	}

	/// <summary>
	/// Returns true when the collider was handled as an enemy body, enemy head, grenade or
	/// exploding object, so the caller skips environment effects. An enemy tag without an
	/// EnemyPointer still counts as handled. Returns false for dead enemies and any other tag.
	/// </summary>
	bool HitInteractiveObjects(GameObject collider, float damage, Vector3 hitPosition, Vector3 shotDistance) {
		if (!collider) 
			return false;
		
		if (collider.tag == "Enemy") {
			pointer = collider.GetComponent<EnemyPointer>();
			if (pointer) {
				enemy = pointer.enemyPointer;
			
				if (enemy == null || enemy.Equals(null) || !enemy.alive) {
					return false;
				}

				EnemyHitHelpers.HitEnemyLogic(enemy, damage, hitPosition, _weaponry.CurrWeaponItem, false, 1f);
			}
		}
		else if (collider.tag == "EnemyHead") {
			pointer = collider.GetComponent<EnemyPointer>();
			if (pointer) {
				enemy = pointer.enemyPointer;
			
				if (enemy == null || enemy.Equals(null) || !enemy.alive) {
					return false;
				}
				
				EnemyHitHelpers.HeadshotHitEnemyLogic(enemy, damage, hitPosition, _weaponry.CurrWeaponItem);
			}
		}
		else if (collider.tag == "Grenade") {
			// Grenade hits go to EnemyHitHelpers.GrenadeHit.
			EnemyHitHelpers.GrenadeHit(collider);
		}
		else if (collider.tag == "Exploding Object") {
			// Exploding objects play the metal clip at distance-scaled volume, start the child
			// ObjectExplosion if there is one, and broadcast EXPLODING_OBJECT_HIT.
			sound = playerSoundSet.GetMetalSound();
			if (sound)
				projectileImpactAudioSource.PlayOneShot(sound, GetHitVolume(shotDistance.magnitude));

			var explosion = collider.GetComponentInChildren<ObjectExplosion>();
			if (explosion)
				explosion.StartExplosion();

			Evt.Dispatch(PlayerWeapon.Events.EXPLODING_OBJECT_HIT);
		}
		else {
			// Any other tag counts as a missed shot for scoring and the SHOT_MISSED event.
			_scoreManager.Miss();
			Evt.Dispatch(PlayerWeapon.Events.SHOT_MISSED);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Picks the impact sound, decal and particles by the surface tag. Hits closer together than
	/// 0.08 s of level time are skipped unless forceHit is set.
	/// </summary>
	void HitEnvironmentObjects(
		GameObject collider, 
		float damage,
		RaycastHit hitInfo,
		Ray hitRay,
		Vector3 hitPosition,
		Vector3 shotDistance,
		bool forceHit = false) {

		if (!collider)
			return;

		var time = Time.timeSinceLevelLoad;

		// Throttle by example: after a hit at 1.00 s, a hit at 1.05 s is ignored and one at 1.09 s
		// is played. lastHitTime is a shared field, so this spans shots as well as pellets.
		if (!forceHit && (time - lastHitTime) < 0.08f)
			return;

		lastHitTime = time;

		// An empty or Untagged collider uses the metal sound with a generic decal and metal
		// particles.
		if (String.IsNullOrEmpty(collider.tag) || collider.tag == "Untagged") {
			sound = playerSoundSet.GetMetalSound();
			if (sound)
				projectileImpactAudioSource.PlayOneShot(sound, GetHitVolume(shotDistance.magnitude));
			
			if (_decalsEnabled)
				_bulletDecals.CreateGenericBullet(hitPosition, hitRay, hitInfo);
			
			if (_particlesgEnabled) {
				if (_weaponry.CurrWeaponItem.itemKey.Equals("dao12")||_weaponry.CurrWeaponItem.itemKey.Equals("minigun")) {
					HitParticles_gold(hitPosition, shotDistance, hitInfo.normal);
				} else {
					MetalHitParticles(hitPosition, shotDistance, hitInfo.normal);
				}
			}
		}
		else if (collider.tag == "Metal" || collider.tag == "MetalNoDecals") {
			sound = playerSoundSet.GetMetalSound();
			if (sound)
				projectileImpactAudioSource.PlayOneShot(sound, GetHitVolume(shotDistance.magnitude));
			
			// MetalNoDecals behaves like Metal except that it never gets a decal.
			if (collider.tag != "MetalNoDecals" && _decalsEnabled) {
				_bulletDecals.CreateMetalBullet(hitPosition, hitRay, hitInfo);
			}
			
			if (_particlesgEnabled) {
				if (_weaponry.CurrWeaponItem.itemKey.Equals("dao12")||_weaponry.CurrWeaponItem.itemKey.Equals("minigun")) {
					HitParticles_gold(hitPosition, shotDistance, hitInfo.normal);
				} else {
					MetalHitParticles(hitPosition, shotDistance, hitInfo.normal);
				}
			}
		}
		else if (collider.tag == "Wood") {
			sound = playerSoundSet.GetWoodSound();
			if (sound)
				projectileImpactAudioSource.PlayOneShot(sound, GetHitVolume(shotDistance.magnitude));
			
			if (_decalsEnabled) {
				_bulletDecals.CreateWoodenBullet(hitPosition, hitRay, hitInfo);
			}
			
			if (_particlesgEnabled) {
				if (_weaponry.CurrWeaponItem.itemKey.Equals("dao12")||_weaponry.CurrWeaponItem.itemKey.Equals("minigun")) {
					HitParticles_gold(hitPosition, shotDistance, hitInfo.normal);
				} else {
					WoodenHitParticles(hitPosition, shotDistance, hitInfo.normal);
				}
			}
		}
		else if (collider.tag == "WoodNoDecals") {
			sound = playerSoundSet.GetWoodSound();
			if (sound)
				projectileImpactAudioSource.PlayOneShot(sound, GetHitVolume(shotDistance.magnitude));
			
			if (_particlesgEnabled) {
				if (_weaponry.CurrWeaponItem.itemKey.Equals("dao12")||_weaponry.CurrWeaponItem.itemKey.Equals("minigun")) {
					HitParticles_gold(hitPosition, shotDistance, hitInfo.normal);
				} else {
					WoodenHitParticles(hitPosition, shotDistance, hitInfo.normal);
				}
			}
		}
		else if (collider.tag == "Object") {
			sound = playerSoundSet.GetObjectSound();
			if (sound)
				projectileImpactAudioSource.PlayOneShot(sound, GetHitVolume(shotDistance.magnitude));
			
			if (_decalsEnabled) {
				_bulletDecals.CreateGenericBullet(hitPosition, hitRay, hitInfo);
			}
		}
		else if (collider.tag == "Concrete") {
			// Concrete reuses the metal sound, gets a concrete decal and no particles.
			sound = playerSoundSet.GetMetalSound();
			if (sound)
				projectileImpactAudioSource.PlayOneShot(sound, GetHitVolume(shotDistance.magnitude));
			
			if (_decalsEnabled) {
				_bulletDecals.CreateConcreteBullet(hitPosition, hitRay, hitInfo);
			}
		}
	}

	float GetHitVolume(float distance) {
		// Volume falls off linearly from 0.99 at 0 m: 3 m gives 0.9 and 18 m gives 0.45. At 30 m
		// the 0.09 result hits the floor and is raised to AIM_ANIM_TIME, whose value is 0.1.
		float result = (1 - (distance - 3f) / 30f) * .9f;
		if (result <= .1f)
			result = AIM_ANIM_TIME;

		return result;
	}

	void MetalHitParticles(Vector3 hitPosition, Vector3 shotDistance, Vector3 normal) {
		// Sparks appear only for hits under 15 units away. They are aimed along the shot reflected
		// off the surface normal and turned by x90.
		if (shotDistance.magnitude < 15 ) {
			particleRotation = Vector3.Reflect(shotDistance, normal);
			
			// Random.Range with integers excludes the maximum, so this picks 0–8, and directed
			// sparks win 5 times in 9.
			if (UnityEngine.Random.Range(0, 9) < 5) {
				particle = ParticlesPool.instance.GetMetalSparksParticles();
				particle.position = hitPosition;
				particle.rotation = Quaternion.LookRotation(particleRotation) * x90;
				ParticlesPool.instance.GetActualMetalSparksParticleSystem().Play();
			}
			else {
				particleAround = ParticlesPool.instance.GetMetalSparksAroundParticles();
				particleAround.position = hitPosition;
				particleAround.rotation = Quaternion.LookRotation(particleRotation) * x90;
				ParticlesPool.instance.GetActualMetalSparksAroundParticleSystem().Play();
			}
		}
	}

	void WoodenHitParticles(Vector3 hitPosition, Vector3 shotDistance, Vector3 normal) {
		// Wooden particles appear only for hits under 10 units away, with the same 5-in-9 split.
		if (shotDistance.magnitude < 10) {
			
			if (UnityEngine.Random.Range(0, 9) < 5) {
				particle = ParticlesPool.instance.GetWhiteSmokeParticles();
				particle.position = hitPosition;
				ParticlesPool.instance.GetActualWhiteSmokeParticleSystem().Play();
			}
			else {
				particleAround =  ParticlesPool.instance.GetWoodenSparksParticles();
				particleAround.position = hitPosition;
				// particleRotation is not computed in this method; it keeps the value left by the
				// last metal or gold particle call.
				particleAround.rotation = Quaternion.LookRotation(particleRotation) * x90;
				ParticlesPool.instance.GetActualWoodenSparkParticleSystem().Play();
			}
		}
	}
	void HitParticles_gold(Vector3 hitPosition, Vector3 shotDistance, Vector3 normal) {
			// Gold particles have no distance limit and always use the reflected shot direction.
			particleRotation = Vector3.Reflect(shotDistance, normal);
			var goldParticle = ParticlesPool.instance.GetParticles_gold();
			goldParticle.position = hitPosition;
			goldParticle.rotation = Quaternion.LookRotation(particleRotation) * x90;
			ParticlesPool.instance.GetActuaParticleSystem_gold().Play();
	}
	/// <summary>
	/// Starts the shooting sound. This might be single shot or loop depending on weapon settings
	/// </summary>
	void StartShootingSound() {
		// firstShoot lets StopShootingSound act; a looped clip starts only for weapons without
		// single shot sounds.
		firstShoot = true;
		if (_shootingSoundLoop)
			return;

		_currWeaponSettings = _weaponry.CurrWeaponItem;
		if (_currWeaponSettings != null && _currWeaponSettings.shootSounds.Length > 0 && !_currWeaponSettings.shootSoundIsSingle) {
			_audioSource.clip = _currWeaponSettings.shootSounds[UnityEngine.Random.Range(0, _currWeaponSettings.shootSounds.Length)];
			_audioSource.loop = true;
			_audioSource.Play();
			_shootingSoundLoop = false;
		}
	}

	/// <summary>
	/// Stops the shooting sound.
	/// </summary>
	void StopShootingSound(){
		// Does nothing until StartShootingSound has run once. A looped clip is stopped, and a
		// random echo clip plays when the weapon has any.
		if (firstShoot){
			_shootingSoundLoop = false;
			_currWeaponSettings = _weaponry.CurrWeaponItem;
			if (_currWeaponSettings != null){
				if(!_currWeaponSettings.shootSoundIsSingle){
					_audioSource.Stop();}
						if (_currWeaponSettings.echoSounds.Length > 0){
							_audioSource.PlayOneShot(_currWeaponSettings.echoSounds[UnityEngine.Random.Range(0, _currWeaponSettings.echoSounds.Length)]);
						}
			}
		}
	}


	void CheckForReloading() {
		// An empty clip starts a reload unless a mega clip is running; Reload may still refuse or
		// queue it.
		if (_weaponry.CurrWeaponState.clipBulletsLeft <= 0 && _megaClipItem == null) {
			Reload();
		}
	}

	void SetFirstShotDelay() {
		_timeLeftToNextShot = _weaponry.CurrWeaponItem.firstShootDelay;
	}

	void CancelReloadSound() {
		if (_reloadSoundDelayedCall != null)
			_reloadSoundDelayedCall.Abort();
		
		_reloadSoundDelayedCall = null;
	}

	/// <summary>
	/// Clears SingleShot immediately and aborts the pending idle transition; callers then set their
	/// own animation.
	/// </summary>
	void CancelStopShootingAnimation() {
		ClearState(PlayerWeapon.State.SingleShot);
		if (_shotFinishDelayedCall != null)
			_shotFinishDelayedCall.Abort();
	}
	
	void StopShootingAnimation() {
		// Runs from the delayed call after a shot animation and clears its own handle.
		ClearState(PlayerWeapon.State.SingleShot);
		SetAnimation(WeaponAnim.idle, _zoomMode, customBlendTime: 0.033f);
		_shotFinishDelayedCall = null;
	}
	#endregion
	#endregion
	#region State
	/// <summary>
	/// True only when every bit of the argument is set, so IsState(None) is always true; each
	/// positive check writes a debug log.
	/// </summary>
	bool IsState(PlayerWeapon.State state) {
		if ((_state & state) == state) {
			Debug.Log("*************state=" + state + ",_state=" + _state);
			return true;
		}
		return false;
	}

	void SetState(PlayerWeapon.State state) {
		_state = _state | state;
	}

	void ClearState(PlayerWeapon.State state) {
		_state &= ~state;
	}
	#endregion
	#region Action queue
	Queue<PlayerWeapon.State> _actionsQueue;

	bool IsEnqueued(PlayerWeapon.State action) {
		return _actionsQueue.Contains(action);
	}

	void EnqueueAction(PlayerWeapon.State action) {
		// Keeps at most one entry per action value, so repeated requests collapse into one.
		if (!_actionsQueue.Contains(action))
			_actionsQueue.Enqueue(action);
	}
	/// <summary>
	/// Dequeues one entry and replays the original request. A Switching entry targets
	/// _switchingToIndex as last stored, and a Zooming entry toggles the current mode.
	/// </summary>
	void ExecuteEncueuedAction() {
		if (_actionsQueue.Count <= 0)
			return;
		
		PlayerWeapon.State action = _actionsQueue.Dequeue();
		if (action == PlayerWeapon.State.Reloading) {
			Reload();
		}
		if (action == PlayerWeapon.State.SingleShot) {
			Shoot();
		}
		if (action == PlayerWeapon.State.Switching) {
			SwitchTo(_switchingToIndex);
		}
		if (action == PlayerWeapon.State.Zooming) {
			SetZoomMode(!_zoomMode);
		}
	}
	#endregion
	#region Events
	/// <summary>
	/// Each registration here is paired with the Unregister in UnregisterEvents, called from
	/// OnDestroy.
	/// </summary>
	void RegisterEvents() {
		EvtBase<EvtDelegate>.Register("EnableShooting", EnableShooting);
		EvtBase<EvtDelegate>.Register("DisableShooting", DisableShooting);
		EvtBase<EvtDelegate>.Register("MakeWeaponsAndHandVisible", MakeWeaponsAndHandVisible);
		EvtBase<EvtDelegate>.Register("MakeWeaponsAndHandInvisible", MakeWeaponsAndHandInvisible);
	}

	void UnregisterEvents() {
		EvtBase<EvtDelegate>.Unregister("EnableShooting", EnableShooting);
		EvtBase<EvtDelegate>.Unregister("DisableShooting", DisableShooting);
		EvtBase<EvtDelegate>.Unregister("MakeWeaponsAndHandVisible", MakeWeaponsAndHandVisible);
		EvtBase<EvtDelegate>.Unregister("MakeWeaponsAndHandInvisible", MakeWeaponsAndHandInvisible);
	}

	/// <summary>
	/// Restores the weapon in hand and the body's child named hand, only if the matching hide event
	/// hid them.
	/// </summary>
	void MakeWeaponsAndHandVisible() {
		if (!_isMajorHidden) {
			return;
		}

		_weaponry.CurrWeaponGO.SetActive(true);
		playerBody.FindGameObjectWithNameInChilds("hand").SetActive(true);
		_isMajorHidden = false;
	}

	void MakeWeaponsAndHandInvisible() {
		// Ignored while this component is disabled or already hidden; otherwise hides the weapon
		// in hand and the body's hand child.
		if (!this.enabled) {
			return;
		}

		if (_isMajorHidden) {
			return;
		}

		_weaponry.CurrWeaponGO.SetActive(false);
		playerBody.FindGameObjectWithNameInChilds("hand").SetActive(false);
		_isMajorHidden = true;
	}

	void EnableShooting() {
		_shootingEnabled = true;
	}

	void DisableShooting() {
		_shootingEnabled = false;
	}
	#endregion
	#region Weapon settings
	/// <summary>
	/// Target index for a switch; starts at -1 until the first SwitchTo stores one.
	/// </summary>
	int _switchingToIndex = -1;
	bool _targetingEnemy;
	bool _isMajorHidden;

	/// <summary>
	/// Equipped weapon indices with the one in hand at position 0.
	/// </summary>
	List<int> _equippedWeapons;
	bool _shootingSoundLoop;
	bool _zoomMode;
	bool _isCurrentWeaponSpecial;
	GrenadeState grenadeState;
	SyringeState syringeState;
	KnifeState knifeState;
	/// <summary>
	/// Set by UseSyringe and applied by Update 1.8 s later.
	/// </summary>
	BulletTimeItem bulletTimeItem;
	Weaponry _weaponry;

	WeaponItem _currWeaponSettings;

	/// <summary>
	/// A null item means that boost is inactive; Shoot and CheckForReloading test the mega clip
	/// this way.
	/// </summary>
	AwesomeAmmoItem _awesomeAmmoItem;
	MegaClipItem _megaClipItem;
	/// <summary>
	/// Real clip count saved while a mega clip replaces it with INFINITY_BULLETS.
	/// </summary>
	int _previousBulletsLeft;

	#endregion
	#region Debug
	void EditorInput() {
    }

	#endregion
	#region Hot variables
		/// <summary>
		/// Shared scratch fields: Update's targeting raycast, Shoot and the hit handlers all write
		/// them, so any value must be copied before a delayed callback reads it.
		/// </summary>
		Ray hitRay;
		RaycastHit hitInfo;
		bool isTargettingEnemy;
		GameObject collider;
		HandGrenade grenade;
		Vector3 hitPosition;
		Enemy enemy;
		EnemyPointer pointer;
		float time;
		float[] times;
		GameObject[] colliders;
		RaycastHit[] hitInfos;
		Ray[] hitRays;
		Vector3[] hitPositions;
		Vector3[] lengthVectors;
		AudioClip sound;
		/// <summary>
		/// Level time of the last environment hit, used by the 0.08 s throttle in
		/// HitEnvironmentObjects.
		/// </summary>
		float lastHitTime;
		Vector3 particleRotation;
		Transform particle;
		Transform particleAround;


		/// <summary>
		/// Set by StartShootingSound; StopShootingSound does nothing until it is set.
		/// </summary>
		bool firstShoot;
    #endregion
	#region Cached variables
	/// <summary>
	/// Extra 90° turn about X applied after LookRotation when orienting hit particles.
	/// </summary>
	Quaternion x90 = Quaternion.Euler(90, 0, 0);

    #endregion
}
