/*
 * Shows iconOn or iconOff to match isOn. Setting On refreshes the icons at once, while assigning
 * isOn directly needs a following UpdateIcon call.
 */
using UnityEngine;
#pragma warning disable 0108 // hides inherited member keyword

public class Toggle : MonoBehaviour 
{
    public GameObject iconOn = null;
    public GameObject iconOff = null;

    public bool isOn = false;
    public bool On
    {
        get { return isOn; }
        set
        {
            isOn = value;
            UpdateIcon();
        }
    }

    /// <summary>
    /// Without both icon objects the component destroys itself instead of showing anything.
    /// </summary>
    void Start()
    {
        if (iconOn == null || iconOff == null)
        {
            Destroy(this);
            return;
        }

        UpdateIcon();
    }

    public void UpdateIcon()
    {
        if (isOn)
        {
            iconOn.SetActive(true);
            iconOff.SetActive(false);
        }
        else
        {
            iconOn.SetActive(false);
            iconOff.SetActive(true);
        }
    }
}
