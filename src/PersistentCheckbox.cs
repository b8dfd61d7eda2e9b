/*
 * Ties an NGUI toggle to a shared prefs key so a group of toggles remembers which one is chosen.
 * Awake reads the stored ID, seeding it with DefaultSelectedID if missing, and checks the toggle
 * only when that ID matches its own. OnActivate stores this ID whenever the toggle turns on.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(UIToggle))]
public class PersistentCheckbox : MonoBehaviour
{
    public int ID;
    public int DefaultSelectedID;

    private UIToggle _checkbox;
    public string PersistantStoreKeyName = string.Empty;

    public void Awake()
    {
        _checkbox = GetComponent<UIToggle>();
        int selectedID;
        if (ObscuredPrefs.HasKey(PersistantStoreKeyName))
        {
            selectedID = ObscuredPrefs.GetInt(PersistantStoreKeyName);
        }
        else
        {
            selectedID = DefaultSelectedID;
            ObscuredPrefs.SetInt(PersistantStoreKeyName, DefaultSelectedID);
            ObscuredPrefs.Save();
        }
        // startsActive is cleared so the value set below decides the initial state.
        _checkbox.startsActive = false;
        _checkbox.value = (selectedID == ID);
    }

    void OnActivate(bool isActive)
    {
        // Turning off stores nothing; the toggle that turns on writes its own ID.
        if (isActive)
        {
            ObscuredPrefs.SetInt(PersistantStoreKeyName, ID);
            ObscuredPrefs.Save();
        }           
    }
}
