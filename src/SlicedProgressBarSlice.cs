/*
 * Switches one slice between two child objects, found by the names in Enabled and Disabled. The
 * switch is either instant or, when turning on with anim, a 0.2 s cross-fade.
 */
using UnityEngine;
using UnityHelpers;

public class SlicedProgressBarSlice : MonoBehaviour
{
    public string Enabled = "enabled";

    public string Disabled = "disabled";

    private GameObject enabledObject;

    private GameObject disabledObject;

    private void Awake()
    {
        enabledObject = gameObject.FindGameObjectWithNameInChilds(Enabled);
        disabledObject = gameObject.FindGameObjectWithNameInChilds(Disabled);
    }

    public void SetEnabled(bool val, bool anim = false)
    {
        // Only turning on animates; turning off with anim set takes the instant path below.
        if (val && anim)
        {
            if (enabledObject != null)
            {
                enabledObject.SetActive(val);
                // The enabled child is activated at zero alpha so its fade starts from invisible.
                enabledObject.GetComponent<UIWidget>().alpha = 0f;

                FadeUIWidgetTo showAction = new FadeUIWidgetTo(1f, 0.2f);

                showAction.Start(enabledObject);
            }

            if (disabledObject != null)
            {
                // The disabled child fades out from full alpha and is then deactivated. Its alpha
                // is reset to 1 so a later instant switch shows it fully.
                disabledObject.GetComponent<UIWidget>().alpha = 1f;

                FadeUIWidgetTo hideAction = new FadeUIWidgetTo(0f, 0.2f);

                Call hideCall = new Call(delegate
                {
                    disabledObject.SetActive(!val);
                    disabledObject.GetComponent<UIWidget>().alpha = 1f;
                });

                Sequence seq = new Sequence(hideAction, hideCall);

                seq.Start(disabledObject);
            }
        }
        else
        {
            if (enabledObject != null)
            {
                enabledObject.SetActive(val);
            }

            if (disabledObject != null)
            {
                disabledObject.SetActive(!val);
            }
        }
    }
}
