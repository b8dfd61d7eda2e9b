/*
 * Shows the weapon's locked text on this label while the weapon is locked, and clears it
 * otherwise.
 */
using UnityEngine;
using UnityHelpers;

public class DisplayWeaponLockedText : MonoBehaviour
{
    public WeaponItem weapon;
    private UILabel label;

    // Use this for initialization
    private void Start()
    {
        label = this.GetComponent<UILabel>();
        if (PersistentDataAccessors.IsWeaponLocked(weapon))
        {
            label.text = weapon.LockedText;

        }
        else
        {
            label.text = string.Empty;
        }
    }
}
