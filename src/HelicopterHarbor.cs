/*
 * Scripted helicopter that stays hidden and silent until TurnOn. It then flies one of two waypoint
 * paths, chosen by Run0 or Run1, while facing that run's target. Its sound fades in or out with
 * distance from the main camera. Both rotors always spin, and events are registered in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;

public class HelicopterHarbor : MonoBehaviour
{
    /// <summary>
    /// Holds the world position copied when Run0 or Run1 is called, so it does not follow the
    /// target transform later. Before either runs it is the origin.
    /// </summary>
    private Vector3 target;
    /// <summary>
    /// Run0 and Run1 set these flags so that at most one is true.
    /// </summary>
    private bool run0;
    private bool run1;

    //inspector fields
    public Transform target0;
    public Transform target1;

    public Transform path0;
    public Transform path1;
    public Transform rotor1;
    public Transform rotor2;
    public Transform L;

    //events
    public string eventRun0 = "Run0";
    public string eventRun1 = "Run1";
    public string eventTunOnHeli = "TurnOn";
    public string eventDestroyMe = "DestroyMe";

    AudioSource audioSource;
    float audioVolumeFadeDistance = 40;

    int pointNr;

    MeshRenderer[] go;

    void Awake()
    {
        RegisterEvents();
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // Collects the renderers of this object and its children. TurnOn uses this array, so
        // TurnOn must come after Start.
        go = GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < go.Length; ++i)
        {
            go[i].enabled = false;
        }
    }

    void LateUpdate()
    {
        rotor1.Rotate(0, -90 * Time.deltaTime * 10, 0);

        rotor2.Rotate(90 * Time.deltaTime * 15, 0, 0);

        // Starting from the current position means no movement while neither path runs.
        Vector3 p = transform.position;

        if (run0)
        {
            p = path0.GetChild(pointNr).position;

            // Within 1 unit of the waypoint, the index advances; the next point is used from the
            // following frame.
            if (Vector3.Distance(p, transform.position) < 1f)
            {
                NextPoint(path0);
            }
        }
        if (run1)
        {
            p = path1.GetChild(pointNr).position;

            if (Vector3.Distance(p, transform.position) < 1f)
            {
                NextPoint(path1);
            }
        }

        // Moves 8 units per second toward p.
        transform.position = Vector3.MoveTowards(transform.position, p, 8 * Time.deltaTime);

        Vector3 lookWhere = Quaternion.LookRotation(target - transform.position, transform.up).eulerAngles;
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(lookWhere), Time.deltaTime * .45f);


        if (transform.position.y > L.transform.position.y)
        {
            transform.Rotate(Vector3.forward * -Time.deltaTime);
        }
        else
        {
            transform.Rotate(Vector3.forward * Time.deltaTime);
        }


        //set volume fade
        float v = audioSource.volume;

        // Beyond 40 units from the main camera the volume falls by 1 per second, otherwise it
        // rises by 1 per second. It is clamped to 0..1, so from full volume it goes silent within
        // one second out of range.
        if (Camera.main != null && Vector3.Distance(transform.position, Camera.main.transform.position) > audioVolumeFadeDistance)
        {
            v -= Time.deltaTime;
        }
        else
        {
            v += Time.deltaTime;
        }

        audioSource.volume = Mathf.Clamp(v, 0, 1);
    }
    void Run0()
    {
        run0 = true;
        run1 = false;
        target = target0.position;
        // Restarts at the first waypoint of the chosen path.
        pointNr = 0;
    }

    void Run1()
    {
        run1 = true;
        run0 = false;
        target = target1.position;
        pointNr = 0;
    }

    void NextPoint(Transform path)
    {
        // Clamps instead of wrapping: with 5 children, index 4 stays 4, so the helicopter hovers
        // at the final waypoint.
        pointNr = pointNr + 1 < path.childCount ? pointNr + 1 : path.childCount - 1;
    }

    void TurnOn()
    {
        // Starts the sound and shows the renderers hidden in Start.
        audioSource.Play();

        for (int i = 0; i < go.Length; ++i)
        {
            go[i].enabled = true;
        }
    }

    void RegisterEvents()
    {
        Evt.Register(eventDestroyMe, DestroyMe);

        Evt.Register(eventRun0, Run0);
        Evt.Register(eventRun1, Run1);
        Evt.Register(eventTunOnHeli, TurnOn);
    }

    void UnregisterEvents()
    {
        Evt.Unregister(eventDestroyMe, DestroyMe);

        Evt.Unregister(eventRun0, Run0);
        Evt.Unregister(eventRun1, Run1);
        Evt.Unregister(eventTunOnHeli, TurnOn);
    }

    void DestroyMe()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }
}
