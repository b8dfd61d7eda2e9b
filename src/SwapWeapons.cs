using UnityEngine;

/// <summary>
/// Shows two weapon slots. The top one is active at start; each switch fades the slots and rotates
/// this widget.
/// </summary>
public class SwapWeapons : MonoBehaviour
{
    public GameWeaponSlot topSlot;
    public GameWeaponSlot bottomslot;
    public PlayerWeapon playerWeapon;
    public UIButtonDelegate colliderContainer;

    private bool currentSlotIsTop = true;
    private int lastCurrentBullets;

    // Use this for initialization
    void Start()
    {
        colliderContainer.onClickHandler = new UIButtonDelegate.UIDelegate(ChangeWeapon);

        topSlot.SetWeaponIcon("weapon"); //  active slot for main weapon
        bottomslot.SetWeaponIcon("pistol"); // active slot for sub weapon

        // The top slot shows the secondary weapon's clip and the bottom slot shows the primary's.
        topSlot.SetAmmoCounter(EquipmentManager.Instance.GetSecondaryWeapon().ClipCapacity);
        bottomslot.SetAmmoCounter(EquipmentManager.Instance.GetPrimaryWeapon().ClipCapacity);

        //  always show primary weapon at bottom slot - have no bullets to shoot
        bottomslot.FadeOut();

        if (ChallengeTrialWeapon.Instance.trialWeaponFlag)
        {
            // Trial weapon mode removes the switch control and the second slot.
            colliderContainer.gameObject.SetActive(false);
            bottomslot.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (currentSlotIsTop)
        {
            // The counter is rewritten only when the bullet count changes. lastCurrentBullets
            // starts at 0, so a nonzero count shows on the first frame.
            if (playerWeapon.CurrentWeaponBulletsLeft != lastCurrentBullets)
            {
                topSlot.SetAmmoCounter(playerWeapon.CurrentWeaponBulletsLeft);
            }
        }
        else
        {
            if (playerWeapon.CurrentWeaponBulletsLeft != lastCurrentBullets)
            {
                bottomslot.SetAmmoCounter(playerWeapon.CurrentWeaponBulletsLeft);
            }
        }
        lastCurrentBullets = playerWeapon.CurrentWeaponBulletsLeft;
    }

    void OnClick()
    {
        if (playerWeapon.Switch())
            HandleWeaponSwitch();
    }

    public void ChangeWeapon()
    {
        if (playerWeapon.Switch())
            HandleWeaponSwitch();
    }

    /// <summary>
    /// currentSlotIsTop must follow every Switch that goes through, or the ammo display goes to the
    /// wrong slot.
    /// </summary>
    private void HandleWeaponSwitch()
    {
        if (currentSlotIsTop)
        {
            topSlot.FadeOut();
            bottomslot.FadeIn();
            transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
            currentSlotIsTop = false;
        }
        else
        {
            topSlot.FadeIn();
            bottomslot.FadeOut();
            transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            currentSlotIsTop = true;
        }
    }
}
