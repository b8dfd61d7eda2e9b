/*
 * Swap-weapon guide button: a click changes weapon through SwapWeapons and then dismisses
 * GUIDE_KEY4. GuideManager calls SetWeaponObjDep when the tip closes.
 */
using UnityEngine;

public class GuideSwapWeapon : MonoBehaviour {
	
	public SwapWeapons m_swapWeaponsContorl;
    public UIWidget m_weaponIcon;
    public UILabelExt m_weaponAmmo;
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetWeaponObjDep()
    {
        m_weaponIcon.depth = 21;
        m_weaponAmmo.depth = 22;
    }

    public void OnClick()
    {
        m_swapWeaponsContorl.ChangeWeapon();
        Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY4);
    }
}
