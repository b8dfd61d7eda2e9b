/*
 * Forwards drag movement on this widget to the CameraController on CameraControllerOwner and, if a
 * label is assigned, prints each delta and the running total. OnPress resets the total for each
 * new press. OnDrag adds every delta and sets dragHappened once the total has moved more than 30
 * units from the press point.
 */
using UnityEngine;

public class SwipeAreaButton : MonoBehaviour
{
    public GameObject CameraControllerOwner;
    public UILabel swipeLabel;

    private CameraController cameraController;
    private Vector2 accumulatedDelta = Vector2.zero;
    private bool dragHappened;

    void Start()
    {
        if (CameraControllerOwner == null)
        {
            DDebug.LogError("Player weapon owner was not set.");
            return;
        }

        cameraController = CameraControllerOwner.GetComponent<CameraController>();
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            dragHappened = false;
            accumulatedDelta = Vector2.zero;
        }
    }

    void OnDrag(Vector2 delta)
    {
        accumulatedDelta += delta;

        // Zero deltas are not sent to the camera but still refresh the label.
        if (delta != Vector2.zero)
        {
            cameraController.AddDrag(delta);
            if (swipeLabel != null)
            {
                swipeLabel.text = "D = " + delta.ToString() + " AC = " + accumulatedDelta.ToString() + " DRAG ";
            }
        }
        else
        {
            if (swipeLabel != null)
            {
                swipeLabel.text = "D = " + delta.ToString() + " AC = " + accumulatedDelta.ToString();
            }
        }

        // Once set, the flag stays set until the next press resets it.
        if (dragHappened)
        {
            return;
        }

        // 30 is a magic number more or less
        if (accumulatedDelta.sqrMagnitude > 900)
        {
            // sqrMagnitude is compared against 900, which is 30 squared. A total of (18, 24) has
            // length exactly 30 and does not yet count, because the test is strict.
            dragHappened = true;
        }
    }
}
