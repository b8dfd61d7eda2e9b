/*
 * On click, reads currentOffset from the parent's SkinSlot and swipes the skin panel down that
 * many times, with only the last swipe a detected one. For example, an offset of 3 gives two
 * silent swipes and one detected swipe.
 */
using UnityEngine;

public class SwitchToThis : MonoBehaviour {
    void OnClick()
    {
        GameObject parentThis = (transform.parent).gameObject;
        SkinSlot parScript = parentThis.GetComponent<SkinSlot>();

        if (parScript.currentOffset == 1)
        {
            parScript.skinPanelReference.SwipeDownDetected();
        }

        if (parScript.currentOffset > 1)
        {
            for (int i = 0; i < parScript.currentOffset - 1; i++)
            {
                parScript.skinPanelReference.SwipeDownSilent();
            }
            parScript.skinPanelReference.SwipeDownDetected();
        }
    }
}
