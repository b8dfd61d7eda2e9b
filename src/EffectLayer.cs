/*
 * Flashes a full-screen UITexture when a matching bonus activates. The texture is hidden in Awake,
 * and event handlers are registered while enabled. A flash starts either on "activateBonus" with a
 * GearItem whose itemKey equals boost's, or on the optional parameterless additionEvent.
 */
using UnityEngine;

public class EffectLayer : MonoBehaviour {
	public GearItem boost;
    public string additionEvent = "";
    UITexture texture;

    void Awake()
    {
        texture = GetComponent<UITexture>();
        texture.enabled = false;
    }

	/// <summary>
	/// Uses the same event names as OnDisable so each registration is removed; additionEvent should
	/// not change while enabled.
	/// </summary>
	void OnEnable () 
    {
        EvtBase<EvtDelegate<GearItem>>.Register("activateBonus", HandleItem);
        if (!string.IsNullOrEmpty(additionEvent))
        {
            EvtBase<EvtDelegate>.Register(additionEvent, Handle);
        }
	}

    void OnDisable()
    {
        EvtBase<EvtDelegate<GearItem>>.Unregister("activateBonus", HandleItem);
        if (!string.IsNullOrEmpty(additionEvent))
        {
            EvtBase<EvtDelegate>.Unregister(additionEvent, Handle);
        }
    }

    void HandleItem(GearItem item)
    {
        if (item!= null && boost != null && item.itemKey == boost.itemKey)
        {
            Handle();
        }
    }

    /// <summary>
    /// While a flash runs the texture is enabled, so triggers in that window are ignored. The alpha
    /// goes 0 to 0.8 in 1 s, dips to 0.1 in 0.5 s, returns to 0.8 in 0.5 s and fades to 0 in 1 s;
    /// after about 3 s the texture is disabled again.
    /// </summary>
    void Handle()
    {
        if (!texture.enabled)
        {
            texture.enabled = true;
            texture.alpha = 0;
            var fadeInAction = new UnityHelpers.FadeUIWidgetTo(0.8f, 1f);
            var easyFadeInAction =  new UnityHelpers.EaseExponentialOut( fadeInAction);

            var holdAction = new UnityHelpers.FadeUIWidgetTo(0.1f, 0.5f);
            var fadeOutAction = new UnityHelpers.FadeUIWidgetTo(0.8f, 0.5f);

            var fadeOut2Action = new UnityHelpers.FadeUIWidgetTo(0f, 1f);
            var easyFadeOut2Action = new UnityHelpers.EaseExponentialOut(fadeOut2Action);

            var callAction = new UnityHelpers.Call(() =>
            {
                texture.enabled = false;
            });
            var seq = new UnityHelpers.Sequence(easyFadeInAction, holdAction, fadeOutAction, easyFadeOut2Action, callAction);
            seq.Start(gameObject);
        }
    }
}
