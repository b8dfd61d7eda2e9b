/*
 * Asset holding a boss's intro and taunt clips, each picked at random.
 */
using UnityEngine;

[System.Serializable]
public class BossSoundSet : ScriptableObject
{
	[SerializeField]
	public SoundAsset[] intro;
	[SerializeField]
	public SoundAsset[] taunt;
	[SerializeField]
	public float tauntChance = 0.3f;


	public SoundAsset getIntroSound()
	{
		return intro[Random.Range(0, intro.Length)];
	}

	public SoundAsset getTauntSound()
	{
		// With tauntChance 0.3, about three calls in ten return a clip; the rest return null,
		// which callers must handle.
		if (Random.Range(0f, 1f) <= tauntChance)
		{
			return taunt[Random.Range(0, taunt.Length)];
		}
		return null;
	}

}
