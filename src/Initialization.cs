/*
 * On Awake, wipes all PlayerPrefs when the bundle id matches the constant. It then sets an
 * ObscuredPrefs flag under that same key, which the check reads to skip later wipes.
 */
using UnityEngine;
using UnityHelpers;
using CodeStage.AntiCheat.ObscuredTypes;

public class Initialization : MonoBehaviour
{
	const string bundleIDThatResetsPrefs = "mobi.galnovia.gun3";

	public void Awake()
	{
		DeletePlayerPrefsIfNeeded();
	}

	void DeletePlayerPrefsIfNeeded()
	{
		// if we aren't the right version, don't bother doing the rest
		if( CurrentBundleVersion.bundleId != bundleIDThatResetsPrefs )
		{
			return;
		}

		if( ObscuredPrefs.GetBool( bundleIDThatResetsPrefs, false ) == false )
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			
			ObscuredPrefs.SetBool( bundleIDThatResetsPrefs, true );
		}
	}
}
