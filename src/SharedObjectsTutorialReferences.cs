/*
 * Publishes this component as TutorialManager's shared reference while it exists, and clears that
 * reference when the component is destroyed.
 */
using UnityEngine;

public class SharedObjectsTutorialReferences : MonoBehaviour
{
    public GameObject nextButtonInTutorialTutorial;

    void Awake()
    {
        TutorialManager.SharedObjectsTutorialReferences = this;
    }

    void OnDestroy()
    {
        TutorialManager.SharedObjectsTutorialReferences = null;
    }

}
