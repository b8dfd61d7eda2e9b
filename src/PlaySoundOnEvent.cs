/*
 * Plays this object's AudioSource each time the named event is dispatched; it listens from Start
 * until destruction, even while disabled.
 */
using UnityEngine;

public class PlaySoundOnEvent : MonoBehaviour {
	public string eventName;
	private AudioSource audioSource;

	void Start()
    {
		audioSource = GetComponent<AudioSource>();
        Evt.Register(eventName, this.SetTrigger);
    }
    private void OnDestroy() {
        Evt.Unregister(eventName, this.SetTrigger);
    }
	
	private void SetTrigger() {
        audioSource.Play();
    }
}
