/*
 * Shows one child of this object at a time. Children are collected and sorted with
 * GameObjectComparer, and all are hidden except the first. SetIndex then switches which child is
 * active and returns it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LabelNumber : MonoBehaviour
{
    private List<GameObject> numbers;
    
    private int currentIndex = 0;
    private bool inited = false;

    void Awake()
    {
        if (!inited)
        {
            Init();
        }
    }

    /// <summary>
    /// Runs at most once, from Awake or from the first SetIndex, whichever comes first.
    /// </summary>
    private void Init()
    {
        numbers = new List<GameObject>();
        foreach (Transform child in gameObject.transform)
            numbers.Add(child.gameObject);

        numbers.Sort(new GameObjectComparer());
        foreach (GameObject letter in numbers)
        {
            letter.SetActive(false);
        }
        numbers[0].SetActive(true);
        inited = true;
    }

    public GameObject SetIndex(int index)
    {
        if(!inited)
        {
            Init();
        }
        if (index < 0 || index > numbers.Count - 1)
        {
            DDebug.LogError("Wrong index: " + index);
        }
        // Hides the previous child before switching. currentIndex starts at 0, matching the child
        // Init left active.
        numbers[currentIndex].SetActive(false);
        currentIndex = index;
        var currentObj = numbers[currentIndex];
        currentObj.SetActive(true);
        return currentObj;
    }
}
