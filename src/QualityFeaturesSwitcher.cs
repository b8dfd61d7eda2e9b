/*
 * Enables and disables inspector-listed objects for the current quality level, applying the level
 * in Awake and again on each QUALITY_LEVEL_CHANGE. Switching levels touches only the new level's
 * lists. An object disabled at LOW stays disabled at HIGH unless enableOnHighQuality lists it.
 */
using UnityEngine;

public class QualityFeaturesSwitcher : MonoBehaviour 
{
    public Object[] disableOnLowQuality;
    public Object[] disableOnNormalQuality;
    public Object[] disableOnHighQuality;
    public Object[] enableOnLowQuality;
    public Object[] enableOnNormalQuality;
    public Object[] enableOnHighQuality;

    public void Awake()
    {
        Evt<QualityController.QualityLevel>.Register(QualityController.Event.QUALITY_LEVEL_CHANGE, OnQualityLevelChange);
        SwitchToQuality(QualityController.GetQuality());
	}

    private void SwitchToQuality(QualityController.QualityLevel qualityLevel)
    {
        switch (qualityLevel)
        {
            case QualityController.QualityLevel.HIGH:
                // Disabling runs before enabling, so an object listed in both arrays for a level
                // ends up enabled.
                SetObjectsEnabled(disableOnHighQuality, false);
                SetObjectsEnabled(enableOnHighQuality, true);
                break;
            case QualityController.QualityLevel.NORMAL:
                SetObjectsEnabled(disableOnNormalQuality, false);
                SetObjectsEnabled(enableOnNormalQuality, true);
                break;
            case QualityController.QualityLevel.LOW:
                SetObjectsEnabled(disableOnLowQuality, false);
                SetObjectsEnabled(enableOnLowQuality, true);
                break;
        }
    }

    private void OnQualityLevelChange(QualityController.QualityLevel qualityLevel)
    {
        SwitchToQuality(qualityLevel);
    }

    /// <summary>
    /// A null array is skipped; the inspector may leave any of the six arrays empty.
    /// </summary>
    private void SetObjectsEnabled(Object[] objects, bool enabled)
    {
        if (objects != null)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                SetObjectEnabled(objects[i], enabled);
            }
        }
    }
    private void SetObjectEnabled(Object obj, bool enabled)
    {
        // A GameObject is activated or deactivated and a MonoBehaviour is enabled or disabled.
        // Null entries and other Object types are ignored.
        if (obj is GameObject)
        {
            (obj as GameObject).SetActive(enabled);
        }
        else if (obj is MonoBehaviour)
        {
            (obj as MonoBehaviour).enabled = enabled;
        }
    }

    public void OnDestroy()
    {
        Evt<QualityController.QualityLevel>.Unregister(QualityController.Event.QUALITY_LEVEL_CHANGE, OnQualityLevelChange);
    }
}
