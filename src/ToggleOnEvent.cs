using UnityEngine;

/// <summary>
/// Flips the target's active state each time the named event is dispatched, listening from Start
/// until the object is destroyed.
/// </summary>
public class ToggleOnEvent : MonoBehaviour
{
    public GameObject target;
    public string eventName;

    void Start()
    {
        EvtBase<EvtDelegate>.Register(eventName, OnEvent);
    }

    void OnDestroy()
    {
        EvtBase<EvtDelegate>.Unregister(eventName, OnEvent);
    }

    void OnEvent()
    {
        Debug.Log("EnableAndDisableOnEvent :" + !target.activeInHierarchy);
        // This uses activeInHierarchy, so a target that is inactive only through its parent gets
        // SetActive(true) and stays hidden.
        target.SetActive(!target.activeInHierarchy);
    }
}
