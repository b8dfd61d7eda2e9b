/*
 * Asset holding dog death clips, returning one at random per call.
 */
using UnityEngine;

[System.Serializable]
public class DogSoundSet : ScriptableObject
{
	[SerializeField]
	public SoundAsset[] death;

	public SoundAsset getDeathSound()
	{
		return death[Random.Range(0, death.Length)];
	}

}
