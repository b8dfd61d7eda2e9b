/*
 * Fades out the Projector shadow on this object by shrinking its field of view toward zero at
 * animationScale degrees per second, one step per frame, then deactivates the object. Start must
 * have run before Disable is called.
 */
using UnityEngine;
using System.Collections;

public class EnemyShadowDisabler : MonoBehaviour
{
    public float animationScale;
    
    private Projector shadow;

    void Start()
    {
        shadow = GetComponent<Projector>();
    }

    public void Disable()
    {
        StartCoroutine(ScaleDownShadow());
    }

    IEnumerator ScaleDownShadow()
    {
        while (shadow.fieldOfView > Mathf.Epsilon)
        {
            shadow.fieldOfView = Mathf.MoveTowards(shadow.fieldOfView, 0, animationScale * Time.deltaTime);
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
