/*
 * Adds an AndroidCameraController to this GameObject in Awake, copies each inspector setting onto
 * it, and then removes itself. Because all of this happens in Awake, the new controller has these
 * values before any Start runs. To add or rename a setting, change both the field list and the
 * copy block.
 */
using UnityEngine;


public class CameraControllerInitializer : MonoBehaviour
{
	public const float defaultDuration = 2.5f;
	
	public bool playerRotationEnabled = true;
	public bool currentlyNavigating = false;
	public bool stopAfterNavigation = false;
	public bool playerDead = false;
	public float baseRotationY = 200.0f;
	public float rotationYRange = 70.0f;
	public float baseRotationX = 0.0f;
	public float baseRotationZ = 0.0f;
	public GameObject playerWeapon;
	public PlayerWeapon playerWeaponComponent;
	public UISmoothShowAndHide waitNotification;
	/// <summary>
	/// The field starts at defaultDuration (2.5) and is passed on unchanged unless the inspector
	/// overrides it.
	/// </summary>
	public float currentDuration = CameraControllerInitializer.defaultDuration;
	public UILabel gyroLabel;
	public float sensitivity = 1;
	
	public GameObject PlayerBody;
	
	void Awake()
	{
		CameraController cameraController;

		cameraController = gameObject.AddComponent<AndroidCameraController>();
		cameraController.playerRotationEnabled = this.playerRotationEnabled;
		cameraController.currentlyNavigating = this.currentlyNavigating;
		cameraController.stopAfterNavigation = this.stopAfterNavigation;
		cameraController.playerDead = this.playerDead;
		cameraController.baseRotationY = this.baseRotationY;
		cameraController.rotationYRange = this.rotationYRange;
		cameraController.baseRotationX = this.baseRotationX;
		cameraController.baseRotationZ = this.baseRotationZ;
		cameraController.playerWeapon = this.playerWeapon;
		cameraController.playerWeaponComponent = this.playerWeaponComponent;
		cameraController.waitNotification = this.waitNotification;
		cameraController.currentDuration = this.currentDuration;
		cameraController.gyroLabel = this.gyroLabel;
		cameraController.sensitivity = this.sensitivity;
		cameraController.PlayerBody = this.PlayerBody;
		
		// Destroys only this component; the GameObject and the controller added above remain.
		Destroy(this);
	}
}
