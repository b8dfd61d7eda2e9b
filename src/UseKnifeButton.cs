/*
 * On click, uses the assigned weapon's knife, then dispatches two show-guide events with different
 * guide keys.
 */
using UnityEngine;

public class UseKnifeButton : MonoBehaviour
{
    public PlayerWeapon weapon;

    void OnClick()
    {
        weapon.UseKnife();
		
		Evt.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY10);
		Evt.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY12);
    }
}
