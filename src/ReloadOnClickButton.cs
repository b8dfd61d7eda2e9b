/*
 * On click, dispatches the guide event with the second guide key, then reloads the assigned
 * weapon.
 */
using UnityEngine;

public class ReloadOnClickButton : MonoBehaviour {
	public PlayerWeapon weaponController;

	void Start () {
	
	}

    void OnClick()
    {
		Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY2);
		weaponController.Reload();
    }
}
