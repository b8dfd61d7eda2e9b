/*
 * Holds one skin slot's references; SkinPanel sets skinPanelReference.
 */
using UnityEngine;

public class SkinSlot : MonoBehaviour
{
    public GameObject go_lock;
    public UIText label;
    public SkinPanel skinPanelReference;

    public int currentOffset;
}
