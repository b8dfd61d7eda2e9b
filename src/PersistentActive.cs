/*
 * Shows one of several objects that share a prefs key. On Awake the object stays active only if
 * the stored ID matches its own; a missing key is first seeded with DefaultSelectedID. Whenever
 * the object is enabled, it stores its own ID as the selection.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PersistentActive : MonoBehaviour
{
    public int ID;

    public int DefaultSelectedID;
    
    public string PersistantStoreKeyName = string.Empty;

    private void Awake()
    {
        int selectedID;
        if(ObscuredPrefs.HasKey(PersistantStoreKeyName))
        {
            selectedID = ObscuredPrefs.GetInt(PersistantStoreKeyName);
        }
        else
        {
            selectedID = DefaultSelectedID;
            ObscuredPrefs.SetInt(PersistantStoreKeyName, DefaultSelectedID);
            ObscuredPrefs.Save();
        }
        gameObject.SetActive(selectedID == ID);
    }

    private void OnEnable()
    {
        // If Awake deactivated the object, OnEnable does not run, so only the matching object
        // rewrites the key here.
        ObscuredPrefs.SetInt(PersistantStoreKeyName, ID);
        ObscuredPrefs.Save();
    }
}
