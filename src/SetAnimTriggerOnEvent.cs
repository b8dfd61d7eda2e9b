/*
 * Fires an Animator trigger each time a named parameterless event is dispatched through Evt; it
 * registers in Start and unregisters in OnDestroy.
 */
using UnityEngine;

public class SetAnimTriggerOnEvent : MonoBehaviour
{
    public string animationTriggerName;
    public string eventName;

    private Animator animator;
    private int animHash;

    void Start()
    {
        animator = GetComponent<Animator>();
        animHash = Animator.StringToHash(animationTriggerName);

        Evt.Register(eventName, SetTrigger);
    }

    private void OnDestroy()
    {
        // A new delegate built from the same method and instance compares equal to the registered
        // one, so it is found and removed.
        Evt.Unregister(eventName, SetTrigger);
    }

    private void SetTrigger()
    {
        animator.SetTrigger(animHash);
    }
}
