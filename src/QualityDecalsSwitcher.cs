/*
 * Turns four named decal objects off at LOW quality and on at HIGH or NORMAL. It applies the
 * current level in Awake and then follows QUALITY_LEVEL_CHANGE until OnDestroy unregisters the
 * handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class QualityDecalsSwitcher : MonoBehaviour 
{
    List<GameObject> decalObjects;

    public void Awake()
    {
        Evt<QualityController.QualityLevel>.Register(QualityController.Event.QUALITY_LEVEL_CHANGE, OnQualityLevelChange);
        // GameObject.Find returns only active objects, so the decal roots must be active when
        // Awake runs. Missing ones are skipped.
        CollectDecalObjects();
        SwitchToQuality(QualityController.GetQuality());
	}

    private void CollectDecalObjects()
    {
        FindAndAddDecalObject("EnvironmentDecals1");
        FindAndAddDecalObject("EnvironmentDecals2");

        FindAndAddDecalObject("FloorShadowDecals");
        FindAndAddDecalObject("WallShadowDecals");
    }

    private void FindAndAddDecalObject(string name)
    {
        GameObject decalObject;
        decalObject = GameObject.Find(name);
        if (decalObject != null)
        {
            if (decalObjects == null)
            {
                // The list is created only when the first object is found, so it stays null if
                // none exist, and EnableDecals checks for that.
                decalObjects = new List<GameObject>();
            }
            decalObjects.Add(decalObject);
        }
    }

    private void EnableDecals(bool enable)
    {
        if (decalObjects != null)
        {
            for (int i = 0; i < decalObjects.Count; i++)
            {
                decalObjects[i].SetActive(enable);
            }
        }
    }

    private void SwitchToQuality(QualityController.QualityLevel qualityLevel)
    {
        // UNDEFINED has no case and leaves the decals as they are.
        switch (qualityLevel)
        {
            case QualityController.QualityLevel.HIGH:
                EnableDecals(true);
                break;
            case QualityController.QualityLevel.NORMAL:
                EnableDecals(true);
                break;
            case QualityController.QualityLevel.LOW:
                EnableDecals(false);
                break;
        }
    }

    private void OnQualityLevelChange(QualityController.QualityLevel qualityLevel)
    {
        SwitchToQuality(qualityLevel);
    }

    public void OnDestroy()
    {
        Evt<QualityController.QualityLevel>.Unregister(QualityController.Event.QUALITY_LEVEL_CHANGE, OnQualityLevelChange);
    }
}
