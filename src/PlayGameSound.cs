/*
 * Keeps a one-shot sound object alive across scene loads and removes it once its clip stops.
 */
using UnityEngine;

public class PlayGameSound : MonoBehaviour
{
	private bool soundPlayed;

	private void Awake()
	{
		// Without this, a scene change would destroy the object in the middle of the clip.
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public void PlaySound(string s)
	{
		GetComponent<AudioSource>().Play();
		soundPlayed = true;
		// Backup destroy at the clip length plus 0.1 seconds.
		Object.Destroy(base.gameObject, GetComponent<AudioSource>().clip.length + 0.1f);
	}

	private void OnLevelWasLoaded(int level)
	{
		if (soundPlayed && !GetComponent<AudioSource>().isPlaying)
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void Update()
	{
		if (soundPlayed && !GetComponent<AudioSource>().isPlaying)
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void OnDestroy()
	{
	}
}
