/*
 * Unlocks or relocks developer options when the credits buttons are pressed in a fixed seven-press
 * sequence. The flag is kept in ObscuredPrefs under one key and saved on every write. It therefore
 * persists across sessions, and any class can read it through the static property.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DeveloperOptions : MonoBehaviour
{
    const string developerOptionsKey = "DeveloperOptionsUnlocked";

    public UIButtonDelegate galnoviaButton;
    public UIButtonDelegate diveButton;
    public UIButtonDelegate factoryButton;

    public enum CreditButtons
    {
        GALNOVIA,
        DIVE,
        FACTORY
    }

    CreditButtons[] buttonCombo = { CreditButtons.GALNOVIA, CreditButtons.GALNOVIA, CreditButtons.DIVE, CreditButtons.DIVE, CreditButtons.FACTORY, CreditButtons.FACTORY, CreditButtons.GALNOVIA };
    int comboIndex;

    public static bool DevelopersOptionsUnlocked
    {
        set
        {
            ObscuredPrefs.SetBool(developerOptionsKey, value);
            ObscuredPrefs.Save();
        }
        get
        {
            return ObscuredPrefs.GetBool(developerOptionsKey, false);
        }
    }

    void Start()
    {
        DDebug.Log("Developer options set to: " + DevelopersOptionsUnlocked);

        galnoviaButton.onClickHandler = delegate
        {
            OnComboButtonClicked(CreditButtons.GALNOVIA);
        };

        diveButton.onClickHandler = delegate
        {
            OnComboButtonClicked(CreditButtons.DIVE);
        };

        factoryButton.onClickHandler = delegate
        {
            OnComboButtonClicked(CreditButtons.FACTORY);
        };
    }

    /// <summary>
    /// A press matching the next expected button advances the index, and completing the sequence
    /// flips the flag and starts over. Any wrong press resets to zero without counting itself, so
    /// after GALNOVIA then DIVE the index is 0 and that DIVE starts nothing.
    /// </summary>
    void OnComboButtonClicked(CreditButtons button)
    {
        if (buttonCombo[comboIndex] == button)
        {
            comboIndex++;
            if (comboIndex >= buttonCombo.Length)
            {
                comboIndex = 0;
                DevelopersOptionsUnlocked = !DevelopersOptionsUnlocked;
                DDebug.Log("Developer options set to: " + DevelopersOptionsUnlocked);
            }
        }
        else
        {
            comboIndex = 0;
        }
    }
}
