/*
 * Launches a rocket when the named event fires: the ignition sound and particles start at once,
 * particle speed ramps up, and after a one-second delay the ConstantForce is enabled and a brief
 * torque tilts the rocket.
 */
using UnityEngine;
using System.Collections;

public class RocketLaunch : MonoBehaviour {
    private ConstantForce cf;
    private AudioSource aSLaunch;
    public AudioSource aSignition;

    public ParticleSystem ps;

    public string eventName = "Launch";

    private float delayStart;
    private float delay = 1f;
    private bool start;

    private float startSize = 5f;

    /// <summary>
    /// Registered in Awake and removed only in OnDestroy, so the handler stays registered while the
    /// object is disabled.
    /// </summary>
    private void RegisterEvents(){
        EvtBase<EvtDelegate>.Register(eventName, Launch);
    }

    private void UnregisterEvents() {
        EvtBase<EvtDelegate>.Unregister(eventName, Launch);
    }

    void Awake() {
        RegisterEvents();
    }

    void OnDestroy() {
        UnregisterEvents();
    }

    // Use this for initialization
    void Start () {
        aSLaunch = GetComponent<AudioSource>();
        cf = GetComponent<ConstantForce>();
        ps = GetComponentInChildren<ParticleSystem>();
        cf.enabled = false;
    }
	
	void Launch () {
        start = true;
        delayStart = Time.time;
        ps.startSpeed = startSize;
        ps.Play();
        aSignition.Play();
    }
	
	// Update is called once per frame
	void Update () {
        if (start) {
            // Speed grows by 20 per second from 5; Clamp with the value as its own minimum only
            // caps it at 12, which is reached after 0.35 seconds.
            startSize += Time.deltaTime * 20f;
            ps.startSpeed = Mathf.Clamp(startSize, startSize, 12f);
            if (Time.time > delayStart + delay) {
                cf.enabled = true;
                start = false;
                StartCoroutine(Turn());
            }
        }
        
	}


    /// <summary>
    /// Applies torque for one second and then clears it; the force itself stays enabled.
    /// </summary>
    IEnumerator Turn() {
        aSLaunch.Play();
        cf.torque = new Vector3(-0.2f, 0f, 0f);
        yield return new WaitForSeconds(1f);
        cf.torque = Vector3.zero;
    }

}
