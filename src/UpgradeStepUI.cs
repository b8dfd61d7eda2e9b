/*
 * Drives one pip of an upgrade bar through its states by setting its widget's enabled flag and
 * color. The two upgrading states start a repeating invoke of UpdateUpgradingStep every 0.01 s
 * that pulses the color. Every state change and OnDisable cancel that invoke first, so only one
 * pulse runs at a time. SetAsToUpgradeNow leaves a flag that makes the next SetAsUpgraded play the
 * impact animation even when animate is false.
 */
using UnityEngine;
using UnityHelpers;
#pragma warning disable 0108 // hides inherited member keyword

public class UpgradeStepUI : MonoBehaviour
{
    private const float invokeRepeatRate = 0.01f;
    public UIWidget step;
    private bool active;

    /// <summary>
    /// Static, so each color is looked up once and shared by all instances.
    /// </summary>
    private static Color inactiveColor = PredefinedColor.GetColor(PredefinedColor.COLOR.STEP_INACTIVE);
    private static Color activeColor = PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN);

    public AnimationCurve curve;
    bool lastToUpgradeNow = false;

    public void SetAsUpgraded(bool animate = false)
    {
        if (animate || lastToUpgradeNow)
        {
            // The impact animation is followed by a blink once it finishes.
            Galnovia.AnimEngine.UIImpactAnim anim = step.gameObject.SafeComponent<Galnovia.AnimEngine.UIImpactAnim>();
            anim.SetAnimationParams(5, 0.4f, false, true);
            anim.OnFinished = () => {
                step.gameObject.SafeComponent<Galnovia.AnimEngine.UISpriteBlink>().Play();
            };
            anim.Play();
        }
        step.color = Color.white;
        step.enabled = true;
        CancelInvoke("UpdateUpgradingStep");
        lastToUpgradeNow = false;
    }

    public void SetAsNotUpgraded()
    {
        step.enabled = false;
        CancelInvoke("UpdateUpgradingStep");
    }

    public void SetAsToUpgradeNow(bool animate = false)
    {
        step.enabled = true;
        step.color = UpgradeStepUI.activeColor;
        CancelInvoke("UpdateUpgradingStep");
        lastToUpgradeNow = true;
    }
    
    public void SetAsUpgrading()
    {
        step.enabled = true;
        step.color = UpgradeStepUI.activeColor;
        CancelInvoke("UpdateUpgradingStep");
        active = false;
        InvokeRepeating("UpdateUpgradingStep", invokeRepeatRate, invokeRepeatRate);
    }

    public void SetAsUpgradingActive()
    {
        step.enabled = true;
        step.color = UpgradeStepUI.activeColor;
        CancelInvoke("UpdateUpgradingStep");
        active = true;
        InvokeRepeating("UpdateUpgradingStep", invokeRepeatRate, invokeRepeatRate);
    }

    void UpdateUpgradingStep()
    {
        step.enabled = true;
        // PingPong(Time.time, 1) runs from 0 to 1 and back every 2 s, and the curve shapes it into
        // val. val weights the active color against white in the active state, or against the
        // inactive color otherwise; at val 0.25 the result is 25% active color and 75% of the
        // other.
        float val = curve.Evaluate(Mathf.PingPong(Time.time, 1));
        step.color = UpgradeStepUI.activeColor * val + (active ? Color.white : inactiveColor) * (1 - val);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateUpgradingStep");
    }
}
