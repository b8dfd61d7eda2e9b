/*
 * Opens a gate when the event named by eventName fires. Awake disables the collider and registers
 * the listener; the event enables the collider and sets open. Update then raises the object at
 * speed units per second, keeping the audio playing, until it reaches startPos plus distance. For
 * example, distance 2 and speed 1 take about two seconds.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class OpenTheGate : MonoBehaviour
{
    AudioSource audioSource;

    public string eventName = "open";
    public float distance = 2;
    public float speed = 1;

    float startPos;
    bool open = false;

    private Collider c;

    void Awake ()
    {
        c = this.GetComponent<Collider>();
        c.enabled = false;
        RegisterEvents();
    }

    void RegisterEvents ()
    {
        // Uses eventName as it is during Awake; later changes do not rebind.
        Evt.Register(eventName, OpenGate);
    }

    void UnregisterEvents ()
    {
        Evt.Unregister(eventName, OpenGate);
    }

    // Use this for initialization
    void Start ()
    {
        audioSource = this.GetComponent<AudioSource>();
        startPos = this.transform.position.y;
    }

    void OpenGate ()
    {
        c.enabled = true;
        open = true;
    }

    void OnDestroy ()
    {
        UnregisterEvents();
    }

    // Update is called once per frame
    void Update ()
    {
        if (open)
        {
            this.transform.position += Vector3.up * Time.deltaTime * speed;
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
            // Nothing clamps the position, so the last frame can pass the target by up to speed
            // times deltaTime.
            if (this.transform.position.y >= (startPos + distance))
            {
                open = false;
            }
        }
    }
}
