/*
 * Turns shots into a recoil value between 0 and 1 that decays over time, and maps it through
 * per-weapon curves to a camera rotation offset and position offset. Shoot raises Recoil by the
 * weapon's Accuracy times the increase factor, less when zoomed, and resets the decay rate. Update
 * evaluates the curves, eases RotationOffset toward the target, passes Recoil to the
 * AimingUpgradeSet and speeds up decay the longer no shot is fired. Parameters come from the
 * current weapon at Start and on each weapon switch.
 */
using System;
using UnityEngine;
using UnityHelpers;

[Serializable]
public class RecoilParameters
{
    public AnimationCurve recoilCurveX; 
    public AnimationCurve recoilCurveY;
    public AnimationCurve positionOffsetCurve;
    public float recoilsDecreaseFactor = 2.0f;
    public float recoilsDecreaseFactorAcceleration = 3.0f;
    public float recoilsIncreaseFactor = 0.5f;
    public float cameraMaxDisplacement = 12.0f;
    public float recoilZoomFactor = 0.1f;
    public Vector2 weaponRecoilFactor = new Vector2(5.0f, 15.0f);
    public float sightMinSize = 25;
    public float sightMaxSizeIncrease = 40;
    public float accuracyMin = 95.0f;
    public float accuracyMax = 60.0f;
}

public class CameraRecoil : MonoBehaviour
{
    private const float linearBackingDelay = 2.0f;
    public RecoilParameters RecoilParameters;
    public AimingUpgradeSet AimingUpgradeSet;
    public CameraZoomController cameraZoomController;
    public PlayerWeapon playerWeapon;
    private Vector2 targetRotation;
    public float movementIncreaseFactor = 20;
    private float currentRecoilDecreaseFactor;

    public Vector2 RotationOffset { get; private set; }

    public Vector3 PositionOffset { get; private set; }

    public float Recoil { get; private set; }

    // Use this for initialization
    private void Start()
    {
        // Overwrites any inspector value with the PlayerWeapon on this same object.
        playerWeapon = GetComponent<PlayerWeapon>();
        if (AimingUpgradeSet == null)
        {
            DDebug.LogError("Set the aiming upgrade set in camera recoil", LogTags.WEAPON);
        }
        else
        {
            AimingUpgradeSet.PlayerWeapon = playerWeapon;
        }

        Recoil = 0;
        // Holds a reference to the weapon's own RecoilParameters object, replaced on every weapon
        // switch.
        RecoilParameters = playerWeapon.CurrentWeapon.recoilParameters;
        currentRecoilDecreaseFactor = RecoilParameters.recoilsDecreaseFactor;
        Evt<string>.Register("PlayerWeapon.WeaponSwitch", OnWeaponSwitch);
        Debug.Log("----------------------------------------------CameraRecoil name = " + gameObject.name);
    }

    private void OnDestroy()
    {
        Evt<string>.Unregister("PlayerWeapon.WeaponSwitch", OnWeaponSwitch);
    }

    public void Shoot()
    {
        if (cameraZoomController.ZoomEnabled)
        {
            // Example: increase 0.5, zoom factor 0.1 and accuracy 0.4 add 0.02 when zoomed or 0.2
            // unzoomed; the sum is capped at 1.
            Recoil = Mathf.Min(Recoil + RecoilParameters.recoilsIncreaseFactor * RecoilParameters.recoilZoomFactor * playerWeapon.CurrentWeapon.Accuracy, 1);
        }
        else
        {
            Recoil = Mathf.Min( Recoil + RecoilParameters.recoilsIncreaseFactor * playerWeapon.CurrentWeapon.Accuracy, 1);
        }
        // Each shot resets decay to the base rate, so rapid fire keeps decay slow.
        currentRecoilDecreaseFactor = RecoilParameters.recoilsDecreaseFactor;
    }

    // Update is called once per frame
    private void Update()
    {
        targetRotation.x = RecoilParameters.recoilCurveX.Evaluate(Recoil) * RecoilParameters.weaponRecoilFactor.x;
        // Y follows the curve while the decay rate is still within 2/RateOfFire above its base. At
        // 10 shots per second and acceleration 3, that margin is 0.2, so after about 0.07 s
        // without a shot Y is pulled back toward 0 instead.
        if (currentRecoilDecreaseFactor < RecoilParameters.recoilsDecreaseFactor + 1f / playerWeapon.CurrentWeapon.RateOfFire * 2f)
        {
            targetRotation.y = RecoilParameters.recoilCurveY.Evaluate(Recoil) * RecoilParameters.weaponRecoilFactor.y;
        }
        else
        {
            targetRotation.y = Mathf.MoveTowards(targetRotation.y, 0, currentRecoilDecreaseFactor * Time.deltaTime);
        }

        PositionOffset = transform.forward * RecoilParameters.positionOffsetCurve.Evaluate(Recoil) * Time.deltaTime;
        RotationOffset = Vector2.MoveTowards(RotationOffset, targetRotation, Time.deltaTime * RecoilParameters.cameraMaxDisplacement);
        if (AimingUpgradeSet)
        {
            AimingUpgradeSet.Recoil = Recoil;
        }
        // Decay is applied after the curves are read, so this frame uses the Recoil from before
        // decay. The decay rate then grows by the acceleration for every second without a shot.
        Recoil = Mathf.Max(Recoil - currentRecoilDecreaseFactor * Time.deltaTime, 0);
        currentRecoilDecreaseFactor += RecoilParameters.recoilsDecreaseFactorAcceleration * Time.deltaTime;
    }

    /// <summary>
    /// Resets Recoil but not the decay rate or the offsets, which ease back under the new weapon's
    /// parameters.
    /// </summary>
    private void OnWeaponSwitch(string key)
    {
        RecoilParameters = playerWeapon.CurrentWeapon.recoilParameters;
        Recoil = 0;
    }
}
