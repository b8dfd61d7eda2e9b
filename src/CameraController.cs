/*
 * Drives a first-person camera that is aimed by the player and also moved along scripted paths.
 * Each frame Update picks where the wanted rotation comes from: a locked-on target, the device
 * gyroscope, or accumulated swipe drag. Gyro and drag rotations pass through UpdateCommon, which
 * keeps yaw inside a window around baseRotationY and stores the result in currentLocalRotation.
 * Update then writes that rotation, plus recoil and shake offsets, onto the transform. The
 * navigation methods tween position (and rotation, when player rotation is off), and on arrival
 * resetAllGyro makes the current view the new gyro reference. The flags playerDead, locked and
 * playerRotationEnabled decide which of these paths may touch the transform.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using UnityHelpers;


/// <summary>
/// GYRO makes Update read the device orientation; every other value, SWIPE or JOYSTICK, goes
/// through UpdateDrag instead.
/// </summary>
public enum ControlsType
{
    GYRO,
    SWIPE,
    JOYSTICK
}

public class CameraController : MonoBehaviour {
	public ControlsType currentControlsType = ControlsType.GYRO;
	
	public bool currentlyNavigating = false;
	public bool stopAfterNavigation = false;
	
	public bool playerDead = false;
	
	public const float defaultDuration = 2.5f;
	
	private Vector2 dragAmount = Vector2.zero;
	/// <summary>
	/// Starting Euler angles applied in Awake; baseRotationY also centres the allowed yaw window.
	/// </summary>
	public float baseRotationX = 0;
	public float baseRotationZ = 0;

	public float baseRotationY = 200;
	/// <summary>
	/// Half-width in degrees of the yaw window. With baseRotationY 200 and range 70, yaw is held
	/// between 130 and 270.
	/// </summary>
	public float rotationYRange = 70;
	
	private Quaternion onDeadRotation = Quaternion.identity;
	private float swipeSensitivity = 0.4f;
	
	public GameObject playerWeapon = null;
	public PlayerWeapon playerWeaponComponent = null;
	
	public UISmoothShowAndHide waitNotification = null;
	
	private bool isLockingOnTarget = false;
	private Transform lockOnTarget;
	private float lockOnTargetCameraSpeed = 0.0f;

	public UILabel gyroLabel = null;
	
	public float currentDuration = defaultDuration;
	
	public GameObject PlayerBody = null;
	
	public bool playerRotationEnabled = true;

	//control how fast camera static with an gyro
	public float sensitivity = 1f;
	//control how much low pass filter affect gyro
	private const float lowPassFilterFactor = 0.4f;
	
	/// <summary>
	/// Yaw centre recorded before a navigation changes baseRotationY, so the difference can be
	/// applied to angleOffset afterwards.
	/// </summary>
	private float oldBaseRotationY = 0.0f;
	/// <summary>
	/// Extra yaw inserted between cameraBase and the gyro reading. UpdateCommon shifts it whenever
	/// the view hits a window edge, so further turning past the edge is absorbed instead of
	/// accumulating.
	/// </summary>
	private float angleOffset = 0;
	
	/// <summary>
	/// Rotation and position the controller wants; Update adds recoil and shake to these only when
	/// writing the transform, so the offsets never feed back into them.
	/// </summary>
	Quaternion currentLocalRotation;
	Vector3 currentPosition;
	
	private CameraRecoil cameraRecoil;
	private CameraShaker cameraShaker;
	
	// recoil logic
	private Quaternion lastRotation = Quaternion.identity;
	
	// userControl on/off
	private int locked;
	
	private bool cameraControllEnabled = true;
	
	private Transform  gameObjectTransform = null;
	
	/// <summary>
	/// Derived by CacheValues from baseRotationY and rotationYRange; they stay 0 until CacheValues
	/// first runs, and in that state UpdateCommon clamps nothing.
	/// </summary>
	private float rotationYRangeDouble = 0;
	
	private float minAngle = 0;
	private float maxAngle = 0;
	private float leftAngle = 0;

	private AnimationStateController animationController = null;
	
	private bool shouldPlayWalkingSound = false;
	private bool walkingSoundEnabled = true;

	private bool monitorLooksUp = false;
	
	//default gyro - no device orientation
	Quaternion baseIdentity = Quaternion.Euler(0,0,0);
	//gyro base with device orientation considered
	Quaternion baseOrientation = Quaternion.Euler(0,0,0);
	/// <summary>
	/// cameraBase, calibration and referanceRotation form the chain a gyro reading is multiplied
	/// through; resetAllGyro and the first gyro frame in Update rebuild them together.
	/// </summary>
	Quaternion cameraBase = Quaternion.identity;
	Quaternion calibration = Quaternion.identity;
	Quaternion baseOrientationRotationFix = Quaternion.identity;
	Quaternion referanceRotation = Quaternion.identity;
	/// <summary>
	/// Cleared only once the first non-zero gyro reading has set up the reference, so the setup is
	/// retried each frame until the sensor reports data.
	/// </summary>
	bool firstUpdate = true;

	/// <summary>
	/// True only on the device models matched in Awake; those read Input.gyro instead of
	/// OpenDiveController.
	/// </summary>
	private bool useUnityGyro = false;
	
	private bool gyroUsed = true;
	private Quaternion lastUsedGyro = Quaternion.identity;
	private Quaternion gyroOffset = Quaternion.identity;
	private bool setGyroUsed = true;
	
	private OpenDiveController androidDiveController = null;
	
	/// <summary>
	/// Drag smoothing state: each frame's target is blended with the previous one, and noDrag marks
	/// that the last frame had no drag, so blending restarts without a jump.
	/// </summary>
	private Quaternion swipeTargetRotation = Quaternion.identity;
	private Quaternion lerpedRotation = Quaternion.identity;
	public float swipeLerp = 50.0f;
	private Quaternion previousTargetRotation = Quaternion.identity;
	
	private Vector2 _cachedZero = Vector2.zero;
	private Vector3 _cachedEuler = Vector3.zero;
	
	private bool noDrag = true;
	
	/// <summary>
	/// Pitch in degrees removed from every gyro rotation, set by SetVerticalOffset.
	/// </summary>
	private float currentVerticalOffset = 0.0f;
	
	private float yRotationProgress = 0.5f;
	private float xRotationProgress = 0.5f;
	
	private float _rotationProgress = 0.0f;
	private float _angle = 0.0f;
	
	/// <summary>
	/// Scratch values reused by UpdateGyro and SetVerticalOffset.
	/// </summary>
	Quaternion _newRotation = Quaternion.identity;

	Vector3 _eu = Vector3.zero;
	
	/// <summary>
	/// Static, so it is shared by every instance; Update fills it lazily through DetectBehavior
	/// while it is still NotSet.
	/// </summary>
	public static CameraBehavior _cameraBehavior;
	
	public virtual void Awake()
	{
		// Volume persisted by SetVolume, defaulting to full when nothing was saved.
		AudioListener.volume = ObscuredPrefs.GetFloat("volume", 1);
		currentControlsType = UserPreferences.currentControlsType;
		swipeSensitivity = UserPreferences.SwipeSensitivity;
		
		EvtBase<EvtDelegate>.Register("controlsTypeChanged", UpdateControlsType);
		EvtBase<EvtDelegate<float>>.Register("swipeSensitivityChanged", SwipeSensitivityChanged);
		
		// Sets the start pose; currentLocalRotation is read from it right after because Update
		// later writes currentLocalRotation back to the transform.
		transform.rotation = Quaternion.Euler(new Vector3(baseRotationX, baseRotationY, baseRotationZ));
		
		currentLocalRotation = transform.localRotation;
		
		gameObjectTransform = gameObject.transform;
		swipeTargetRotation = gameObjectTransform.localRotation;
		
		isLockingOnTarget = false;
		lockOnTarget = null;
		lockOnTargetCameraSpeed = 0.0f;
		
		
		DDebug.Log("Before SensorAndroid.startGyro()", LogTags.CAMERA_CONTROLLER);
		
		DDebug.Log ("Sensor android enabled", LogTags.CAMERA_CONTROLLER);
		
		// On devices whose model name contains one of these four substrings, Unity's own gyroscope
		// and compass are enabled, and the base orientation is tilted 90 degrees about x to match
		// its attitude frame.
		if (SystemInfo.deviceModel.Contains ("KFAP")
		    || SystemInfo.deviceModel.Contains ("KFTH")
		    || SystemInfo.deviceModel.Contains ("KFJW")
		    || SystemInfo.deviceModel.Contains ("KFTT")) 
		{
			useUnityGyro = true;
			
			Input.gyro.enabled = true;
			Input.compass.enabled = true;
			baseIdentity = Quaternion.Euler(90,0,0);
			baseOrientation = Quaternion.Euler(90,0,0);
			DDebug.Log("DETECTED KINDLE FIRE DEVICE, ENABLING NORMAL GYRO", LogTags.CAMERA_CONTROLLER);	
		}
		
		// Walking sounds follow weapon visibility; hiding the weapons also ends a walk sound
		// already in progress.
		Evt.Register("MakeWeaponsAndHandVisible", SwitchWalkingSoundsOn);
		Evt.Register("MakeWeaponsAndHandInvisible", SwitchWalkingSoundsOff);
	}
	
	public void PauseSounds()
	{
		GetComponent<AudioSource>().mute = true;
	}
	
	public void ResumeSounds()
	{
		GetComponent<AudioSource>().mute = false;
	}

	public void MonitorLooksUp()
	{
		monitorLooksUp = true;
	}

	public void FinishMonitorLooksUp()
	{
		monitorLooksUp = false;
	}
	
	void OnDestroy()
	{
		EvtBase<EvtDelegate>.Unregister("controlsTypeChanged", UpdateControlsType);
		EvtBase<EvtDelegate<float>>.Unregister("swipeSensitivityChanged", SwipeSensitivityChanged);
	}
	
	private void UpdateControlsType()
	{
		currentControlsType = UserPreferences.currentControlsType;
	}
	
	private void SwipeSensitivityChanged(float value)
	{
		swipeSensitivity = value;
	}
	/**
	 * Determines which type of controls should our game use on this device
	 */
	public static void DetectBehavior(bool forceSwipe = false)
	{
		
		// Checks in order: a gyro via OpenDiveController unless forceSwipe is set, then an
		// accelerometer, otherwise marks requirements as not met. Only the gyro results produce
		// rotation in Update; the compass result leaves the camera still.
		if (OpenDiveController.IsGyroAvailable() && !forceSwipe) 
		{
			DDebug.Log("Android Gyro", LogTags.CAMERA_CONTROLLER);
			_cameraBehavior = CameraBehavior.AndroidGyro;
		}
		else if (SystemInfo.supportsAccelerometer) 
		{
			DDebug.Log("Android Accelerometer", LogTags.CAMERA_CONTROLLER);
			_cameraBehavior = CameraBehavior.AndroidCompass;
		} 
		else 
		{
			DDebug.Log("Gyro or accelerometer not available", LogTags.CAMERA_CONTROLLER);
			_cameraBehavior = CameraBehavior.RequirementsNotMet;
		}
	}
	
	
	/// <summary>
	/// Reads and writes the flag held by the weapon component; with no component the getter reports
	/// false.
	/// </summary>
	public bool playerShootingEnabled
	{
		get
		{
			if(playerWeaponComponent != null)
			{
				return playerWeaponComponent.ShootingEnabled;
			}
			
			return false;
		}
		
		set
		{
			playerWeaponComponent.ShootingEnabled = value;
			
			// Disabling shooting also leaves zoom mode, so the view is not stuck zoomed while
			// shooting is off.
			if(!value && playerWeaponComponent.IsInZoomMode)
			{
				playerWeaponComponent.SetZoomMode(false);
			}
		}
	}
	
	public bool playerReloadingEnabled
	{
		get
		{
			if(playerWeaponComponent != null)
			{
				return playerWeaponComponent.RelaodingEanabled;
			}
			
			return false;
		}
		
		set
		{
			if(playerWeaponComponent != null)
			{
				playerWeaponComponent.RelaodingEanabled = value;
			}
		}
	}
	
	/// <summary>
	/// Teleports instead of tweening. Because no completion callback follows, it does the arrival
	/// work itself: it clears currentlyNavigating, restores controls when stoppingAfterNavigation
	/// is set, then re-anchors the gyro to the new facing.
	/// </summary>
	public void NavigateToPointInstantly(Vector3 point, Quaternion rotation, bool rotationEnabled = false, bool shootingEnabled = false, bool reloadingEnabled = false, bool stoppingAfterNavigation = false)
	{
		if(playerDead)
		{
			DDebug.LogError("Player dead and trying to navigate!", LogTags.CAMERA_CONTROLLER);
		}
		
		currentlyNavigating = true;
		playerRotationEnabled = rotationEnabled;
		playerShootingEnabled = shootingEnabled;
		playerReloadingEnabled = reloadingEnabled;
		stopAfterNavigation = stoppingAfterNavigation;
		oldBaseRotationY = baseRotationY;
		
		transform.position = currentPosition = point;
		transform.rotation = currentLocalRotation = rotation;
		// The new facing becomes the centre of the yaw window; CacheValues must follow so minAngle
		// and maxAngle match it.
		baseRotationY = rotation.eulerAngles.y;
		CacheValues();
		
		currentlyNavigating = false;
		
		if(stopAfterNavigation)
		{
			playerRotationEnabled = true;
			playerShootingEnabled = true;
			playerReloadingEnabled = true;

			if(waitNotification != null)
			{
				waitNotification.Hide();	
			}
		
		}		
		else
		{
			if(!shootingEnabled)
			{	
				if(waitNotification != null)
				{
					waitNotification.Show();
				}	
			}
		}
		
		// Must run after the transform and baseRotationY are updated, because it rebuilds the gyro
		// reference from currentLocalRotation.
		resetAllGyro();
		playerWeaponComponent.ShootStop();
	}
	
	public void HideWait()
	{
		if(waitNotification != null)
		{
			waitNotification.Hide();	
		}
	}
	
	public void ShowWait()
	{
		if(waitNotification != null)
		{
			waitNotification.Show();	
		}	
	}
	
	public void CancelNavigation()
	{
		// Stops both kinds of movement moveToPosition can start: the action sequence and a
		// LeanTween tween.
		ActionManager.AbortTarget (gameObject);
		LeanTween.cancel(gameObject);
	}
	
	/// <summary>
	/// Starts a tweened move. playerPointReached runs when the position tween finishes. The
	/// rotation tween runs only when rotationEnabled is false, because otherwise the player keeps
	/// aiming during the walk.
	/// </summary>
	public void NavigateToPoint(Vector3 point, Quaternion rotation, float duration = defaultDuration, bool rotationEnabled = false, bool shootingEnabled = false, bool reloadingEnabled = false, bool stoppingAfterNavigation = false, bool forceStateIdle = false, LeanTweenType ease = LeanTweenType.notUsed, LeanTweenType rotationEase = LeanTweenType.notUsed)
	{
		currentDuration = duration;
		
		if(playerDead)
		{
			DDebug.LogError("Player dead and trying to navigate!", LogTags.CAMERA_CONTROLLER);
		}
		
		if(waitNotification != null)
		{
			if(!shootingEnabled)
			{
				waitNotification.Show();	
			}
			else
			{
				waitNotification.Hide();	
			}
		}
		
		currentlyNavigating = true;
		// playerRotationEnabled is set before rotateToRotation, which checks it to decide whether
		// to tween.
		playerRotationEnabled = rotationEnabled;
		playerShootingEnabled = shootingEnabled;
		playerReloadingEnabled = reloadingEnabled;
		stopAfterNavigation = stoppingAfterNavigation;
		
		oldBaseRotationY = baseRotationY;
		
		// animation state control
		if(!shootingEnabled && !forceStateIdle && animationController != null)
		{
			animationController.stateMoving = "walk";
		}
		
		moveToPosition(point, ease);
		
		if(!rotationEnabled)
		{
			rotateToRotation(rotation.eulerAngles, rotationEase);
			playerWeaponComponent.ShootStop();
		}
	}
	
	/// <summary>
	/// An ease of notUsed uses a MoveTo in a Sequence that then calls playerPointReached; any other
	/// ease uses LeanTween with playerPointReached as onComplete. Both keep currentPosition in step
	/// every frame, because Update reads it back once rotation is re-enabled.
	/// </summary>
	public void moveToPosition(Vector3 position, LeanTweenType ease)
	{
		if(walkingSoundEnabled == true)
		{
			PlayerManager.instance.PlayWalkSound();
		}
		
		shouldPlayWalkingSound = true;
			
		if(ease == LeanTweenType.notUsed)
		{
			MoveTo moveAction = new MoveTo(position, currentDuration, false);
			moveAction.onUpdate = delegate() {
				currentPosition = transform.position;
			};
			
			Sequence s = new Sequence(new FiniteTimeAction[]{
				moveAction,
				new Call(playerPointReached)
			});
			
			s.Start(gameObject);
		}
		else
		{
			LTDescr t = LeanTween.move(gameObject, position, currentDuration);
			t.onUpdateVector3 = delegate(Vector3 pos){
				currentPosition = pos;
			};
			
			t.onComplete = playerPointReached;
		}
	}
	
	/// <summary>
	/// The rotation tween is skipped when the player controls rotation, but the yaw window is still
	/// re-centred on the target yaw in every case.
	/// </summary>
	public void rotateToRotation(Vector3 rotation, LeanTweenType rotationEase)
	{
		if(!playerRotationEnabled)
		{
			if(rotationEase == LeanTweenType.notUsed)
			{
				RotateQuaternionSpherically rotQuaternion = new RotateQuaternionSpherically(Quaternion.Euler(rotation), currentDuration, false);
				rotQuaternion.Start(gameObject);
			}
			else
			{
				LTDescr t = LeanTween.rotate(gameObject, rotation, currentDuration);
			}
		}
		
		// Only yaw is kept as the window centre; pitch and roll of the target are not stored.
		baseRotationY = rotation.y;
		CacheValues();
	}
	
	private void baseRotationYSet(float rotation)
	{
		baseRotationY = rotation;
		
		CacheValues();
	}

	private void UpdateWeapon()
	{
		if(playerWeapon) 
		{
			// Re-fetched each frame until the gyro reference is set up.
			playerWeaponComponent = playerWeapon.GetComponent<PlayerWeapon>();
		}
	}
	
	void Start () 
	{	
		// Update uses both components every frame without null checks, so this object is expected
		// to carry them.
		cameraRecoil = GetComponent<CameraRecoil>();
		cameraShaker = GetComponent<CameraShaker>();
		
		if(PlayerBody == null)
		{
			return;
		}
		
		animationController = PlayerBody.GetComponent<AnimationStateController>();
		
		// initial state
		if(animationController != null)
		{
			animationController.stateMoving = "idle";
		}
	}
	
	private void Update() 
	{
		// While locked on, the forward vector is moved toward the target by at most
		// lockOnTargetCameraSpeed * deltaTime in vector length per frame, and every other input is
		// ignored. currentLocalRotation is copied back so normal control resumes from the
		// locked-on view.
		if (isLockingOnTarget)
		{
			transform.forward = Vector3.MoveTowards(transform.forward, (lockOnTarget.position - transform.position).normalized, lockOnTargetCameraSpeed * Time.deltaTime);
			currentLocalRotation = transform.localRotation;
		}
		else
		{
			// For native gyro input the OpenDiveController is looked up and enabled lazily;
			// without it the frame ends here.
			if(!useUnityGyro && androidDiveController == null)
			{
				androidDiveController = gameObject.GetComponent<OpenDiveController>();
				
				if(androidDiveController == null)
				{
					DDebug.LogError("Android dive controller is still null, exiting", LogTags.CAMERA_CONTROLLER);
					return;
				}
				
				androidDiveController.enabled = true;
			}
			
			if(firstUpdate && currentControlsType == ControlsType.GYRO)
			{
				//upadate reference only once
				//don't update evoery time tilt the same amount changes angle momentum
				if(GetGyroQuaternion().x != 0 || GetGyroQuaternion().y != 0 || GetGyroQuaternion().z != 0)
				{
					lastUsedGyro = GetGyroQuaternion();
					
					// Order matters: calibration needs a reset base orientation, referanceRotation
					// is computed from both, and angleOffset is then chosen so the first gyro
					// frame cancels the current heading.
					ResetBaseOrientation();
					UpdateCalibration(true);
					UpdateCameraBaseRotation(true);
					RecalculateReferenceRotation();
						
					angleOffset = -ConvertRotation(referanceRotation * GetGyroQuaternion()).eulerAngles.y;
					
					DDebug.Log("startingAngleOffset " + angleOffset, LogTags.CAMERA_CONTROLLER);
					
					CacheValues();
					firstUpdate = false;
				}
				
				UpdateWeapon();
			}
			
			// Dead or locked input ends the frame before any rotation source or the recoil and
			// transform update runs.
			if(playerDead || locked != 0)
			{
				return;
			}
			
			if(currentControlsType == ControlsType.GYRO)
			{
				if(playerRotationEnabled)
				{
					
					// Only the gyro cases drive rotation; NotSet triggers detection and takes
					// effect from the next frame.
					switch(_cameraBehavior) { 
						case CameraBehavior.NotSet:
							DetectBehavior();
							break;

						case CameraBehavior.RequirementsNotMet: /* Empty */ break;

						/* Native plugins */
						case CameraBehavior.IOSGyro: UpdateGyro(); break;
						case CameraBehavior.AndroidGyro: UpdateGyro(); break;
						case CameraBehavior.AndroidGyroCompass: /* Empty */ break;
						case CameraBehavior.AndroidCompass: /* Empty */ break;
					}
				}
			}
			else
			{
					UpdateDrag();
			}

			if(monitorLooksUp)
			{
				if(currentControlsType == ControlsType.SWIPE)
				{
					Evt.Dispatch("TutorialPlayerLooksUp");
				}
				else
				{
					// The look-up tutorial accepts a pitch within 5 degrees of level on either
					// side; swipe controls pass it on every frame while monitoring is on.
					float rotationX = currentLocalRotation.eulerAngles.x;

					if((rotationX > 0 && rotationX < 5) || (rotationX > 355 && rotationX < 360))
					{
						Evt.Dispatch("TutorialPlayerLooksUp");
					}
				}
			}

						
			Vector3 eulerCurrentLocalRotation = currentLocalRotation.eulerAngles;
			Vector3 eulerLastRotation = lastRotation.eulerAngles;
			
			// Euler angles come back in 0 to 360. Mapping values above 180 to negative gives a
			// signed range, so a move from 1 to 359 degrees counts as 2 degrees, not 358.
			if(eulerCurrentLocalRotation.x > 180)
			{
				eulerCurrentLocalRotation.x -= 360;
			}
			
			if(eulerCurrentLocalRotation.y > 180)
			{
				eulerCurrentLocalRotation.y -= 360;
			}
			
			
			if(eulerLastRotation.x > 180)
			{
				eulerLastRotation.x -= 360;
			}
			
			
			if(eulerLastRotation.y > 180)
			{
				eulerLastRotation.y -= 360;
			}
			
			
			eulerLastRotation -= eulerCurrentLocalRotation;
			
			// Roll is ignored; only pitch and yaw change feeds recoil.
			eulerLastRotation.z = 0.0f;
			
			
			// recoil affected by lastRotation delta (for better FF)
			cameraRecoil.AimingUpgradeSet.Movement = Mathf.Clamp01(cameraRecoil.AimingUpgradeSet.Movement + eulerLastRotation.magnitude * Time.deltaTime * cameraRecoil.movementIncreaseFactor);
			
			lastRotation = currentLocalRotation;
			
			if(playerRotationEnabled)
			{
				// combine camera controller rotation with recoil state (ugly!)
				Vector3 eulerCurrentLocalRotationRecoil = currentLocalRotation.eulerAngles
					 + cameraShaker.ShakeRotationOffset
					 ;
				
				eulerCurrentLocalRotationRecoil.x += cameraRecoil.RotationOffset.x;
				eulerCurrentLocalRotationRecoil.y += cameraRecoil.RotationOffset.y;
				
				transform.localRotation = Quaternion.Euler(eulerCurrentLocalRotationRecoil);
				
				transform.position = currentPosition + cameraRecoil.PositionOffset;
				
				transform.localPosition += cameraShaker.ShakePositionOffset;
			}
			else
			{
				// When rotation is disabled, tweens own the transform, so its pose is copied back;
				// control later continues from wherever the tween left the camera.
				currentPosition = transform.position;
				currentLocalRotation = transform.rotation;
			}
		}
	}
	
	private void UpdateDrag()
	{
		/* Old swipe rotation implementation */
		if(dragAmount != _cachedZero)
		{
			// Drag from AddDrag piles up between frames and is scaled here; horizontal drag turns
			// yaw and vertical drag pitch.
			dragAmount *= swipeSensitivity;
					
			// Recoil and shake were added to the transform last frame, so they are removed here to
			// recover the controller's own rotation before applying drag.
			_cachedEuler = gameObject.transform.rotation.eulerAngles
				- new Vector3(cameraRecoil.RotationOffset.x, cameraRecoil.RotationOffset.y, 0)
				- cameraShaker.ShakeRotationOffset;
			swipeTargetRotation = Quaternion.Euler(_cachedEuler.x - dragAmount.y, _cachedEuler.y + dragAmount.x, _cachedEuler.z);
					
			if(noDrag)
			{
				previousTargetRotation = swipeTargetRotation;
				noDrag = false;
			}
			
			// Takes half of the step from last frame's target to this one as simple smoothing; on
			// the first drag frame both are equal, so it does not jump.
			lerpedRotation = Quaternion.Lerp(previousTargetRotation, swipeTargetRotation, 0.5f); 
					
			UpdateCommon(lerpedRotation);
					
			dragAmount = _cachedZero;
			previousTargetRotation = swipeTargetRotation;
		}
		else
		{	
			noDrag = true;
		}
	}
	
	/// <summary>
	/// Runs when a tweened move ends. It returns the animation to idle, restores controls if
	/// requested, and re-anchors the gyro unless shooting is enabled. Skipping the reset while
	/// shooting keeps the player's current aim.
	/// </summary>
	private void playerPointReached()
	{
		// animation state control
		if(animationController != null)
		{
			animationController.stateMoving = "idle";
		}
		
		bool resetAllGyroEnabled = true;
		
		if(playerShootingEnabled)
		{
			resetAllGyroEnabled = false;
		}
		 
		currentlyNavigating = false;
		
		if(stopAfterNavigation)
		{
			playerRotationEnabled = true;
			playerShootingEnabled = true;
			playerReloadingEnabled = true;
			
			if(waitNotification != null)
			{
				waitNotification.Hide();	
			}	
			
			PlayerManager.instance.WalkingFinished();
			shouldPlayWalkingSound = false;
		}
		
		if(resetAllGyroEnabled == true)
		{
			resetAllGyro();
		}
		
		// Drops any drag gathered during the walk so it is not applied on arrival.
		dragAmount = Vector2.zero;
		
	}
	
	/// <summary>
	/// Makes the current view the new gyro reference: cameraBase takes the current yaw, calibration
	/// is rebuilt, and angleOffset becomes the gap between the current yaw and the yaw the gyro
	/// would give now, so the next UpdateGyro keeps the view where it is.
	/// </summary>
	private void resetAllGyro()
	{
		oldBaseRotationY = baseRotationY;
		SetCameraBaseRotation(currentLocalRotation.eulerAngles.y);
		UpdateCalibration(true);
		RecalculateReferenceRotation();
		lastUsedGyro = GetGyroQuaternion();
		
		var newCameraRotation = Quaternion.identity;
			
		if(!useUnityGyro)
		{
			// On the native path the yaw is first snapped to the window centre, so the reset also
			// re-centres the view horizontally.
			currentLocalRotation = Quaternion.Euler(currentLocalRotation.eulerAngles.x, baseRotationY, currentLocalRotation.eulerAngles.z);
			newCameraRotation = cameraBase * GetGyroQuaternion();
		}
		else
		{
			newCameraRotation = cameraBase * ConvertRotation(referanceRotation * GetGyroQuaternion());
		}
			
		angleOffset = currentLocalRotation.eulerAngles.y - newCameraRotation.eulerAngles.y;
			
		CacheValues();
	}

	/// <summary>
	/// Returns identity when no native controller can be found or when controls are not gyro-based,
	/// so callers always get a valid rotation.
	/// </summary>
	private Quaternion GetGyroQuaternion()
	{
		if(useUnityGyro)
		{
			return Input.gyro.attitude;
		}
		
		if(androidDiveController == null)
		{
			if(currentControlsType == ControlsType.GYRO)
			{
				androidDiveController = gameObject.GetComponent<OpenDiveController>();
				
				if(androidDiveController == null)
				{
					DDebug.LogError("Android dive controller is still null, exiting", LogTags.CAMERA_CONTROLLER);
					return Quaternion.identity;
				}
			}
			else
			{
				return Quaternion.identity;
			}
		}
		
		return androidDiveController.GetRotation();
	}

	/// <summary>
	/// Composes cameraBase, the angleOffset yaw and the corrected gyro reading. It makes pitch
	/// signed and clamps it to plus or minus 90, removes the vertical offset, then hands the result
	/// to UpdateCommon.
	/// </summary>
	void UpdateGyro()
	{		
		if(useUnityGyro)
		{
			Quaternion newRotation = cameraBase * Quaternion.Euler(0,angleOffset,0) * ConvertRotation(referanceRotation * GetGyroQuaternion()); 

			Vector3 newRotationEuler = newRotation.eulerAngles;

			if(gyroLabel)
			{
				gyroLabel.text = newRotationEuler.x.ToString();
			}

			if(newRotationEuler.x > 180)
			{
				newRotationEuler.x -= 360;
			}
			
			newRotationEuler.x *= sensitivity;
			newRotationEuler.x = Mathf.Clamp(newRotationEuler.x, -90, 90);
			
			// Yaw is scaled around the window centre. Sensitivity 1.5, base 200 and yaw 220 give
			// 230.
			newRotationEuler.y = (newRotationEuler.y - baseRotationY) * sensitivity + baseRotationY;
			
			newRotation = Quaternion.Euler(newRotationEuler);
			
			// vertical clamping
			newRotation *= Quaternion.Euler(-currentVerticalOffset, 0, 0);
			
			UpdateCommon(newRotation);
		} // Android
		else
		{
			_newRotation = cameraBase * Quaternion.Euler(0,angleOffset,0)  * GetGyroQuaternion();
			
			_eu = _newRotation.eulerAngles;

			if(_eu.x > 180)
			{
				_eu.x -= 360;
			}

			if(_eu.x < -180)
			{
				_eu.x += 360;
			}
		
			_eu.x = Mathf.Clamp(_eu.x, -90, 90);
			
			_newRotation = Quaternion.Euler(_eu);
			
			// vertical clamping
			_newRotation = _newRotation * Quaternion.Euler(-currentVerticalOffset, 0, 0);
			
			UpdateCommon(_newRotation);
		}
	}
	
	/// <summary>
	/// Measures the current gyro pitch the same way UpdateGyro does, before any offset, and stores
	/// it as the vertical offset so the present tilt reads as level. A pitch of 60 with the default
	/// clamp stores 45, leaving 15 degrees of tilt.
	/// </summary>
	public void SetVerticalOffset(float clampOverride = 45.0f)
	{
		if(useUnityGyro)
		{
			_newRotation = cameraBase * Quaternion.Euler(0,angleOffset,0) * ConvertRotation(referanceRotation * GetGyroQuaternion());
		}
		else
		{
			_newRotation = cameraBase * Quaternion.Euler(0,angleOffset,0) * GetGyroQuaternion();
		}
		
		_eu = _newRotation.eulerAngles;

		if(_eu.x > 180)
		{
			_eu.x -= 360;
		}
		
		
		_eu.x *= sensitivity;
		_eu.x = Mathf.Clamp(_eu.x, -clampOverride, clampOverride);
		
		currentVerticalOffset = _eu.x;
		
	}
	
	/// <summary>
	/// Rebases yaw so the window starts at 0 and divides by its width to get progress. Above 1
	/// means past maxAngle and below 0 means past minAngle; either way yaw is pinned to that edge
	/// and the excess is taken out of angleOffset.
	/// </summary>
	private void UpdateCommon(Quaternion newRotation)
	{
		_rotationProgress = 0;
		_angle = newRotation.eulerAngles.y;
	
		// The three branches cover a window fully inside 0 to 360, one crossing below 0, and one
		// crossing above 360. If minAngle is exactly 0, maxAngle exactly 360, or the window
		// crosses both ends, none matches and nothing is clamped.
		if(minAngle > 0 && maxAngle < 360) // normal range
		{
			_angle -= minAngle;
			
			// Yaw beyond leftAngle is treated as lying past the lower edge, splitting the unused
			// arc outside the window evenly between the two edges.
			if(_angle > leftAngle)
			{
				_rotationProgress = -1;
			}
			else
			{
				_rotationProgress = (_angle) / rotationYRangeDouble;
			}
		}
		else if(minAngle < 0 && maxAngle < 360)
		{
			_angle -= minAngle;
			
			if(_angle > 360)
			{
				_angle -= 360;
			}
			
			if(_angle > leftAngle)
			{
				_rotationProgress = -1;
			}
			else
			{
				_rotationProgress = (_angle) / rotationYRangeDouble;
			}
			
			
		}
		else if(minAngle > 0 && maxAngle > 360)
		{
			_angle += (360 - minAngle);
			
			if(_angle > 360)
			{
				_angle -= 360;
			}
			
			if(_angle > leftAngle)
			{
				_rotationProgress = -1;
			}
			else
			{
				_rotationProgress = (_angle) / rotationYRangeDouble;
			}
		}
		
		if(_rotationProgress > 1)
		{
			// With min 130 and max 270, yaw 300 gives _angle 170 and progress about 1.21.
			// angleOffset then drops by 170 - 270 + 130 = 30, the overshoot, and yaw is pinned to
			// 270.
			angleOffset -= _angle - maxAngle + (minAngle);
			
			if(angleOffset > 360)
			{
				angleOffset -= 360;
			}
			
			newRotation = Quaternion.Euler(newRotation.eulerAngles.x, baseRotationY + rotationYRange, newRotation.eulerAngles.z);
		}
		else if(_rotationProgress < 0)
		{
			// Here _angle is the overshoot below minAngle (yaw 100 gives -30), so angleOffset
			// grows by 30 and yaw is pinned to 130.
			angleOffset -= _angle;
			
			newRotation = Quaternion.Euler(newRotation.eulerAngles.x, baseRotationY - rotationYRange, newRotation.eulerAngles.z);
		}
		
		if(playerRotationEnabled)
		{
			/* Android */ if(!useUnityGyro && currentControlsType == ControlsType.GYRO && Input.deviceOrientation == DeviceOrientation.LandscapeRight) { newRotation *= Quaternion.Euler(0, 0, 180); }
			
			currentLocalRotation = newRotation;
		}
	}
	
	private void SetAngleOffsetAfterNavigation()
	{
		// Shifts angleOffset by how far the window centre moved. An old centre of 200 and a new
		// one of 290 lower it by 90.
		angleOffset = angleOffset + oldBaseRotationY - baseRotationY;
	}
	
	
	//Use gyroscope even if using swipe or any other controlls - eg. For screenshots
	public void ForceGyro()
	{
		// Runs Awake again to reload preferences and registrations, then forces the behaviour
		// instead of detecting it.
		Awake();
		
		_cameraBehavior = CameraBehavior.IOSGyro;
	}
	
	public void ForceCompass()
	{
		Awake();
		
		_cameraBehavior = CameraBehavior.AndroidCompass;
	}
		
	/// <summary>
	/// Must be re-run whenever baseRotationY or rotationYRange changes. For a range of 70,
	/// leftAngle = 360 - (360 - 140) / 2 = 250.
	/// </summary>
	private void CacheValues()
	{
		rotationYRangeDouble = 2 * rotationYRange;
		
		minAngle = baseRotationY - rotationYRange;
		maxAngle = baseRotationY + rotationYRange;
		
		leftAngle = 360 - (360 - rotationYRangeDouble)/2;
	}
	
	private void SetVolume(float volume)
	{
		ObscuredPrefs.SetFloat("volume", volume);
		AudioListener.volume = volume;
		ObscuredPrefs.Save();
	}
	
	private void ResetBaseOrientation()
	{
		baseOrientation = baseIdentity;
	}
	
	private void UpdateCalibration(bool onlyHorizontal)
	{
		if(onlyHorizontal)
		{
			// Projects the device's back direction onto the x-y plane so only roll-like tilt is
			// calibrated. A zero projection, with the device facing straight along z, would give
			// no direction, so identity is used.
			Vector3 fixedUp = GetGyroQuaternion() * -Vector3.forward;
			fixedUp.z = 0;		
			
			if(fixedUp == Vector3.zero)
			{
				calibration = Quaternion.identity;
			}
			else
			{	
              		calibration = Quaternion.FromToRotation((baseOrientationRotationFix)*Vector3.up, fixedUp);
			}
		}
		else
		{
			calibration = GetGyroQuaternion();
		}
	}
	
	private void UpdateCameraBaseRotation(bool onlyHorizontal)
	{
		if(onlyHorizontal)
		{
			// Keeps only the horizontal heading of the current view; looking straight up or down
			// leaves no heading, so identity is used.
			Vector3 fwd = currentLocalRotation * Vector3.forward;
			fwd.y = 0;
			
			if(fwd == Vector3.zero)
			{
				cameraBase = Quaternion.identity;
			}
			else
			{	
				cameraBase = Quaternion.FromToRotation(Vector3.forward, fwd);
			}
		}
		else
		{
			cameraBase = currentLocalRotation;
		}
		
		DDebug.Log("Camera base " + cameraBase.eulerAngles, LogTags.CAMERA_CONTROLLER);
	}
	
	private void RecalculateReferenceRotation()
	{
		// Uses both calibration and baseOrientation, so UpdateCalibration and ResetBaseOrientation
		// must run first.
		referanceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
	}
	
	private void SetCameraBaseRotation(float rotationY)
	{
		if(rotationY == 0)
		{
			cameraBase = Quaternion.identity;
		}
		else
		{
			cameraBase = Quaternion.Euler(0, rotationY, 0);
		}
	}
	
	private static Quaternion ConvertRotation(Quaternion q) 
	{
		// The result rotates like (-x, -y, z, w), since a quaternion and its negation are the same
		// rotation. This mirrors the gyro attitude's handedness into Unity's frame.
		return new Quaternion(q.x, q.y, -q.z, -q.w); 
	}
	
	public void playerDies()
	{
		gameObject.GetComponent<PlayerWeapon>().ShootStop();
		
		playerDead = true;
		
		// The world rotation is saved so revivePlayer can tween back to it.
		onDeadRotation = gameObjectTransform.rotation;
		
		LTDescr t = LeanTween.rotateLocal(gameObject, gameObjectTransform.localRotation.eulerAngles - new Vector3(90, 90, 90), 0.5f);
		t.setEase(LeanTweenType.easeOutQuad);
	}
	
	public void revivePlayer()
	{
		LTDescr t = LeanTween.rotate(gameObject, onDeadRotation.eulerAngles, 0.5f);
		t.setEase(LeanTweenType.easeOutQuad);
		
		// playerDead is cleared only after the 0.5 s tween has finished, because Update skips
		// rotation while dead and would otherwise fight the tween.
		LeanTween.delayedCall(gameObject, 0.7f, setPlayerAlive);
	}
	
	private void setPlayerAlive()
	{
		playerDead = false;
		dragAmount = Vector2.zero;
	}
	
	
	/// <summary>
	/// A counter rather than a flag, so nested locks work: each Lock needs one Unlock, and input
	/// resumes only when the count is back to exactly zero.
	/// </summary>
	public void LockUserControlls()
	{
		locked++;
	}
	
	public void UnlockUserControlls()
	{
		locked--;
	}
	
	public void ResetGyroAndCenter()
	{
		resetAllGyro();
		
		SetVerticalOffset();
	}
	
	public void SwitchWalkingSoundsOn()
	{
		walkingSoundEnabled = true;
	}
	
	public void SwitchWalkingSoundsOff()
	{
		walkingSoundEnabled = false;

		if(shouldPlayWalkingSound)
		{
			PlayerManager.instance.WalkingFinished();
		}
	}
	
	public void AddDrag(Vector2 currentDrag)
	{
		dragAmount += currentDrag;
	}
	
	/// <summary>
	/// A null target turns lock-on off; the speed is the largest change of the forward vector per
	/// second.
	/// </summary>
	public void LockCameraOnTarget(Transform target, float maxCameraSpeed)
	{
		lockOnTarget = target;
		isLockingOnTarget = (lockOnTarget == null ? false : true);
		lockOnTargetCameraSpeed = maxCameraSpeed;
	}
}
