/*
 * Plays an escalating chain of coin sounds. Because the index and time are static and shared by
 * every instance, each collect within three seconds of the previous one advances to the next clip.
 * A longer gap restarts at the first clip.
 */
using UnityEngine;
using UnityHelpers;

public class CoinCollectSound : MonoBehaviour {
	
	public AudioClip[] coinCollectSound;
	
	private static int lastCollectIndex; // This have to be static because of parralel coin collect sounds from creating.
	private static float lastCollectTime;
	private static float maxCollectDelay = 3; // 3 seconds
	private AudioSource source;
	
	void Start ()
    {
	}
	
    /**
     * Play collect sound happen.
     **/
	public void PlayCollectSound()
    {
		if (coinCollectSound.Length > 0)
        {
			source = gameObject.SafeComponent<AudioSource>();
			// With three clips, collects at t=0, 1, 2 and 3 play indices 0, 1, 2 and 2. A fifth
			// collect at t=7 plays index 0 again.
			if (Time.time - lastCollectTime < maxCollectDelay)
            {
				lastCollectIndex++;
				if (lastCollectIndex < coinCollectSound.Length)
                {
					source.PlayOneShot(coinCollectSound[lastCollectIndex]);
				} else {
					// Past the end, the index is stepped back so it stays pinned at the last clip.
					source.PlayOneShot(coinCollectSound[--lastCollectIndex]);
				}
			} else {
				lastCollectIndex = 0;
				source.PlayOneShot(coinCollectSound[0]);
			}
			lastCollectTime = Time.time;
		}
	}
}
