/*
 * Popup that lets the player put a weapon into one of two slots. Show records the weapon and the
 * callbacks, draws the current secondary and primary weapons in the slot buttons, and fades in.
 * Choosing slot 0 stores the weapon under "weapon", and slot 1 under "pistol". Either choice then
 * updates that slot's icon, runs onSuccess, dispatches REFRESH_WEAPON_VIEW and hides the popup.
 * Cancel hides the popup, runs onCancel and dispatches the same event. ShowDequeuedPopup turns an
 * object array back into a Show call.
 */
using System;
using UnityEngine;
using UnityHelpers;

public class SlotSelection : AbstractPopup
{
    [SerializeField]
    private WeaponSlotButton[] Slots;

    [SerializeField]
    private GameObject CancelButton;

    private WeaponItem _weaponToEquip;

    private UIPanel _panel;

    private System.Action _onSuccess;
    private System.Action _onCancel;

    public void Awake()
    {
        _panel = GetComponent<UIPanel>();
        for (int i = 0; i < Slots.Length; i++)
        {
            // Each lambda gets its own copy of the index; capturing i directly would give every
            // button the loop's final value.
            var index = i;
            Slots[i].gameObject.SafeComponent<UIButtonDelegate>().onClickHandler = () => EquipWeaponToSlot(index);
        }
        CancelButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
            {
                Hide();
                if (_onCancel != null)
                    _onCancel();
                Evt.Dispatch("REFRESH_WEAPON_VIEW");
            };
    }

    public void Show(WeaponItem weapon, System.Action onSuccess = null, System.Action onCancel = null)
    {
        // Nothing is set up when base.Show returns false.
        if (!base.Show(false, weapon))
            return;
        gameObject.SetActive(true);
        _weaponToEquip = weapon;
        _onSuccess = onSuccess;
        _onCancel = onCancel;
        SetIconToSlot(Slots[0], EquipmentManager.Instance.GetSecondaryWeapon());
        SetIconToSlot(Slots[1], EquipmentManager.Instance.GetPrimaryWeapon());

        // With a UIPanel, the popup fades in over 0.25 s before OnIntroFinish runs; without one,
        // OnIntroFinish runs at once.
        if (_panel)
        {
            _panel.alpha = 0;

            FadeUIPanelTo fadeAction = new FadeUIPanelTo(1f, 0.25f);
            Call callIntroFinish = new Call(delegate
            {
                OnIntroFinish();
            });

            Sequence seq = new Sequence(fadeAction, callIntroFinish);
            seq.Start(gameObject);
        }
        else
            OnIntroFinish();
    }

    public override void Hide()
    {
        // The popup is deactivated and OnOutroFinish called only after the 0.25 s fade-out, or at
        // once when there is no UIPanel.
        if (_panel)
        {
            _panel.alpha = 1;
            FadeUIPanelTo fadeAction = new FadeUIPanelTo(0f, 0.25f);
            Call callOutroFinish = new Call(delegate
            {
                gameObject.SetActive(false);
                OnOutroFinish();
            });
            Sequence seq = new Sequence(fadeAction, callOutroFinish);
            seq.Start(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
            OnOutroFinish();
        }
    }

    private void EquipWeaponToSlot(int slotIndex)
    {
        // Any other index stores nothing, but the icon, callback, event and hide still run.
        if (slotIndex == 0)
        {
            PersistentDataAccessors.EquipItemToSlot(
            "weapon",
            _weaponToEquip.itemKey);
        }
        else if (slotIndex == 1)
        {
            PersistentDataAccessors.EquipItemToSlot(
            "pistol",
            _weaponToEquip.itemKey);
        }
        SetIconToSlot(Slots[slotIndex], _weaponToEquip);
        if (_onSuccess != null) _onSuccess();
        Evt.Dispatch("REFRESH_WEAPON_VIEW");
        Hide();
    }

    private void SetIconToSlot(WeaponSlotButton slot, WeaponItem weapon)
    {
        slot.SetIcon(weapon);
    }

    protected override void ShowDequeuedPopup(object[] showParams)
    {
        if (showParams != null && showParams.Length > 0)
        {
            // Arguments are read by count: three give the weapon and both callbacks, two give the
            // weapon and onSuccess, and one gives the weapon only. Any other non-zero count is
            // ignored.
            if (showParams.Length == 3)
                Show((WeaponItem)showParams[0], (System.Action)showParams[1], (System.Action)showParams[2]);
            else if (showParams.Length == 2)
                Show((WeaponItem)showParams[0], (System.Action)showParams[1]);
            else if (showParams.Length == 1)
                Show((WeaponItem)showParams[0]);
        }
        else
        {
            DDebug.LogError("No arguments passed to AbstractPopup.Show()");
        }
    }
}
