/*
 * Asset holding bazooka launch and grenade throw clips; launch returns a random clip, while throw
 * returns one only by chance.
 */
using UnityEngine;

[System.Serializable]
public class GrenadeThrowerSoundSet : ScriptableObject 
{
	[SerializeField]
	public SoundAsset[] bazookaLaunch;

	[SerializeField]
	public SoundAsset[] grenadeThrow;

	[SerializeField]
	public float grenadeSoundChance = 0.7f;



	public SoundAsset getGrenadeThrowSound()
	{
		// At 0.7, about seven throws in ten get a clip and the rest return null.
		if (Random.Range(0f, 1f) <= grenadeSoundChance)
		{
			return grenadeThrow[Random.Range(0, grenadeThrow.Length)];
		}
		return null;
	}

	public SoundAsset getBazookaLaunchSound()
	{
		return bazookaLaunch[Random.Range(0, bazookaLaunch.Length)];
	}

}
