/*
 * Applies the public color to this object's material every frame and fires the ToggleArrow
 * animator trigger whenever the activation event is dispatched. With activateOnEvent off, Start
 * fires the trigger once immediately. Start also applies the color right away, then deactivates
 * the object if the tutorial has been passed.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
    public bool activateOnEvent = true;
    public string activationEvent = "TutorialArrowToggle";

    public Color color;
    
    private Material material;
    private int toggleArrowHash;

    public virtual void Start()
    {
        toggleArrowHash = Animator.StringToHash("ToggleArrow");

        // Reading .material gives this renderer its own material instance, so color changes leave
        // the shared asset untouched.
        material = GetComponent<MeshRenderer>().material;
        EvtBase<EvtDelegate>.Register(activationEvent, ToogleArrow);
        if (!activateOnEvent)
        {
            ToogleArrow();
        }

        // Calling Update here applies the color before the first frame renders.
        Update();

        if (TutorialManager.TutorialPassed())
        {
            gameObject.SetActive(false);
        }
    }

    public virtual void OnDestroy()
    {
        EvtBase<EvtDelegate>.Unregister(activationEvent, ToogleArrow);
    }

    public virtual void Update()
    {
        material.SetColor("_Color", color);
    }

    public virtual void ToogleArrow()
    {
        GetComponent<Animator>().SetTrigger(toggleArrowHash);
    }
}
