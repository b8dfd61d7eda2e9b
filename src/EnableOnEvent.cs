/*
 * Sets target active or inactive, as enable says, whenever the named event fires; it listens from
 * Start until the component is destroyed.
 */
using UnityEngine;
using UnityHelpers;

public class EnableOnEvent : MonoBehaviour 
{
    public GameObject target;
    public string eventName;
    public bool enable;

    void Start()
    {
        Evt.Register(eventName, OnEvent);
    }

    void OnDestroy()
    {
        Evt.Unregister(eventName, OnEvent);
    }

    void OnEvent()
    {
        target.SetActive(enable);
    }
}
