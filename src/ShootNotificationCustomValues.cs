/*
 * Animates a ShootNotificationSetter's progress between minValue and maxValue forever. An
 * UpdateValue step with the given period is wrapped in a sine ease-in-out and then in an endless
 * repeat. The repeat starts in Start and is aborted in OnDestroy.
 */
using UnityEngine;
using UnityHelpers;

public class ShootNotificationCustomValues : MonoBehaviour
{
    public float minValue = 1.0f;
    public float maxValue = 2.0f;
    public float period = 1.0f;
    
    private ShootNotificationSetter setter;
    private RepeatForever repeat;
    
    public void Start()
    {
        setter = gameObject.GetComponent<ShootNotificationSetter>();

        // If there is no setter, nothing starts and repeat stays null, so OnDestroy has nothing to
        // abort.
        if (setter == null)
        {
            DDebug.LogError("Using shoot notification custom values on game object without shoot notification setter",
                LogTags.ANIMATIONS);
            return;
        }

        // The callback maps timeRate linearly onto the range: with min 1 and max 2, a rate of 0.5
        // gives progress 1.5.
        var step1 = new UpdateValue(
            minValue,
            maxValue,
            period,
            (timeRate) => setter.SetProgress((maxValue - minValue) * timeRate + minValue)
        );
        var step2 = new EaseSineInOut(step1);
        repeat = new RepeatForever(step2);
        repeat.Start(gameObject);
    }

    void OnDestroy()
    {
        if (repeat != null)
        {
            repeat.Abort();
        }
    }
}
