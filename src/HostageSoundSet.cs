/*
 * Asset holding hostage help, thanks and extra kill clips, each getter returning a random entry
 * from its own array. Every array needs at least one clip, since Random.Range(0, 0) is 0 and
 * indexing an empty array throws.
 */
using UnityEngine;

[System.Serializable]
public class HostageSoundSet : ScriptableObject 
{
	[SerializeField]
	public SoundAsset[] helpMe;

	[SerializeField]
	public SoundAsset[] thankYou;
	
	[SerializeField]
	public SoundAsset[] hostageExtraKillSound;



	public SoundAsset getHelpMeSound()
	{
		return helpMe[Random.Range(0, helpMe.Length)];
	}

	public SoundAsset getThankYouSound()
	{
		return thankYou[Random.Range(0, thankYou.Length)];
	}

	public SoundAsset getHostageExtraKillSound()
	{
		return hostageExtraKillSound[Random.Range(0, hostageExtraKillSound.Length)];
	}
}
