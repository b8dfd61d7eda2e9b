/*
 * Wires two buttons into a radio group that chooses between real aiming and crosshair aiming. On
 * start it gives the group exactly these two buttons and preselects the one that matches the
 * weapon's zoom mode. Each button gets a click handler that selects it and calls SetAiming, with
 * true for real aiming and false for the crosshair.
 */
using UnityEngine;
using UnityHelpers;

public class AimSwitcher : MonoBehaviour
{
    public GameObject realAimingBtn;
    public GameObject crosshairAimingBtn;

    public GameObject PlayerWeaponOwner;

    private PlayerWeapon weaponController;
    private RadioObjectsGroup radioGroup;

    // Use this for initialization
    void Start()
    {
        this.weaponController = this.PlayerWeaponOwner != null ? this.PlayerWeaponOwner.GetComponent<PlayerWeapon>() : null;
        this.radioGroup = this.GetComponent<RadioObjectsGroup>();

        if (this.radioGroup != null && this.realAimingBtn != null && this.crosshairAimingBtn != null)
        {
            this.radioGroup.radioButtonObjects = new[] { this.realAimingBtn, this.crosshairAimingBtn };

            // Zoom mode maps to the real-aiming button; any other state selects the crosshair
            // button.
            if (this.weaponController.IsInZoomMode)
            {
                radioGroup.SelectObject(this.realAimingBtn);
            }
            else
            {
                radioGroup.SelectObject(this.crosshairAimingBtn);
            }

            this.realAimingBtn.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                                 {
                                     radioGroup.SelectObject(this.realAimingBtn);
                                     this.SetAiming(true);
                                 };

            this.crosshairAimingBtn.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
                                 {
                                     radioGroup.SelectObject(this.crosshairAimingBtn);
                                     this.SetAiming(false);
                                 };
        }
    }

    private void SetAiming(bool real)
    {
    }
}
