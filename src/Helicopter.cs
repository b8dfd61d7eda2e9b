/*
 * Event-driven helicopter that, once running, flies straight at the Player-tagged object while
 * turning toward the current waypoint of a path. Evt events named by the public strings start and
 * stop it, advance the waypoint and destroy it. They are registered in Awake and removed in
 * OnDestroy. The main rotor always spins; the second rotor spins only while stopped.
 */
using UnityEngine;

public class Helicopter : MonoBehaviour
{
    private Transform majorTransf;
    private bool run;

    //inspector fields
    public Transform path;
    public Transform rotor1;
    public Transform rotor2;

    AudioSource audioSource;

    int pointNr;

    //events
    public string eventNameOn = "EngineOn";
    public string eventNameOff = "EngineOff";
    public string eventNextPoint = "NextPoint";
    public string eventDestroyMe = "DestroyMe";

    public Transform L;

    void Awake()
    {
        RegisterEvents();
    }

    void Start()
    {
        // Needs an object tagged Player in the scene; its position is chased every frame while
        // running.
        GameObject go = GameObject.FindGameObjectWithTag("Player");
        majorTransf = go.transform;

        audioSource = GetComponent<AudioSource>();
        audioSource.Play();
    }

    void LateUpdate()
    {
        // -90 × 10 gives -900 degrees per second about y.
        rotor1.Rotate(0, -90 * Time.deltaTime * 10, 0);

        if (run)
        {
            // Moves toward the player at 15 units per second; the path only sets the heading.
            transform.position = Vector3.MoveTowards(transform.position, majorTransf.position, 15 * Time.deltaTime);

            Vector3 lookWhere = Quaternion.LookRotation(path.GetChild(pointNr).position - transform.position, transform.up).eulerAngles;
            // Slerp by 0.45 × deltaTime eases the turn: at 60 fps each frame closes about 0.75% of
            // the remaining angle.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(lookWhere), Time.deltaTime * .45f);

            // Banks about z by one degree per second, one way above L's height and the other way
            // below it.
            if (transform.position.y > L.transform.position.y)
            {
                transform.Rotate(Vector3.forward * -Time.deltaTime);
            }
            else
            {
                transform.Rotate(Vector3.forward * Time.deltaTime);
            }
        }
        else
        {
            rotor2.Rotate(90 * Time.deltaTime * 15, 0, 0);
        }
    }

    void Run()
    {
        run = true;
    }

    void Stop()
    {
        run = false;
    }

    void NextPoint()
    {
        // Wraps to the first child: with 4 children, index 3 goes to 0.
        pointNr = pointNr + 1 < path.childCount ? pointNr + 1 : 0;
    }

    /// <summary>
    /// UnregisterEvents reads these names again, so changing them after Awake would leave the old
    /// handlers registered.
    /// </summary>
    void RegisterEvents()
    {
        Evt.Register(eventDestroyMe, DestroyMe);

        Evt.Register(eventNameOn, Run);
        Evt.Register(eventNameOff, Stop);
        Evt.Register(eventNextPoint, NextPoint);
    }

    void UnregisterEvents()
    {
        Evt.Unregister(eventDestroyMe, DestroyMe);

        Evt.Unregister(eventNameOn, Run);
        Evt.Unregister(eventNameOff, Stop);
        Evt.Unregister(eventNextPoint, NextPoint);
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
