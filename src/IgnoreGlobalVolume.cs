using UnityEngine;

/// <summary>
/// Sounds with this component will ignore global volume settings - good for ambient and menu, 
/// bad for sfx cases (heartbeats etc.)
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class IgnoreGlobalVolume : MonoBehaviour
{
	private void Start()
	{
		GetComponent<AudioSource>().ignoreListenerVolume = true;
		// The flag lives on the AudioSource, so this component removes itself once it has set it.
		Destroy(this);
	}
}
