/*
 * Each frame this reads three flags: whether the weapon model is active, whether the weapon is in
 * zoom mode and whether shooting is enabled. On the frame all three become true, it hides the
 * weapon's skinned mesh and its outline and activates `child`. On the frame after all three were
 * true and one drops, it reverses that. The "disableAimView" and "enableAimView" events only
 * toggle the MeshRenderer on `child`, and only while this component is enabled.
 */
using UnityEngine;
using UnityHelpers;


public class AimLayerController:MonoBehaviour
{
    private GameObject go_model;
	private SkinnedMeshRenderer mr_model;
	private GameObject weaponOutline;
	public string weaponModelName = "m16";
	
	public GameObject child;
	/// <summary>
	/// Taken from the PlayerWeapon component on the parent of "Player_model"; its IsInZoomMode and
	/// ShootingEnabled drive Update.
	/// </summary>
	private PlayerWeapon weapon;
	
	/// <summary>
	/// Last frame's values of the three flags, so that EnableAim and DisableAim run only on a
	/// change, not every frame.
	/// </summary>
	private bool wasEnabled = false;
	private bool wasZooming = false;
	private bool shootingWasEnabled = false;
	
	protected void OnEnable ()
	{
		EvtBase<EvtDelegate>.Register("disableAimView",DisableAimView);
		EvtBase<EvtDelegate>.Register("enableAimView",EnableAimView);
	}
	
	protected void OnDisable ()
	{
		EvtBase<EvtDelegate>.Unregister("disableAimView",DisableAimView);
		EvtBase<EvtDelegate>.Unregister("enableAimView",EnableAimView);
	}
	
	void DisableAimView()
	{
		if(child != null)
		{
			MeshRenderer _mr = child.GetComponent<MeshRenderer>();
			
			if(_mr != null)
			{
				_mr.enabled = false;
			}
		}
	}
	
	void EnableAimView()
	{
		if(child != null)
		{
			MeshRenderer _mr = child.GetComponent<MeshRenderer>();
			
			if(_mr != null)
			{
				_mr.enabled = true;
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// Start needs an object named "Player_model" whose parent holds PlayerWeapon and whose
		// descendants include one named weaponModelName with a SkinnedMeshRenderer.
		GameObject playerModel = GameObject.Find("Player_model");
		
		weapon = playerModel.transform.parent.GetComponent<PlayerWeapon>();
		go_model = playerModel.FindGameObjectWithNameInChilds(weaponModelName);
		mr_model = go_model.GetComponent<SkinnedMeshRenderer>();
		
		// The first child of the weapon model is treated as its outline and may be absent.
		if (go_model.transform.childCount > 0)
		{
		    weaponOutline = go_model.transform.GetChild(0).gameObject;
		}
		
		// The aim view starts hidden until the first frame where all three flags are true.
		child.SetActive(false);

	}
	
	// Update is called once per frame
	void Update () 
	{
		bool isWeaponEnabled = go_model.activeSelf;
		bool isWeaponInZoom = weapon.IsInZoomMode;
		bool isShootingEnabled = weapon.ShootingEnabled;
		
		if(isWeaponEnabled && isWeaponInZoom && isShootingEnabled)
		{
			if(!wasEnabled || !wasZooming || !shootingWasEnabled)
			{
				EnableAim();
			}
		}
		else if(wasEnabled && wasZooming && shootingWasEnabled)
		{
			if(!isWeaponEnabled || !isWeaponInZoom || !isShootingEnabled)
			{
				DisableAim();
			}
		}
		
		wasEnabled = isWeaponEnabled;
		wasZooming = isWeaponInZoom;
		shootingWasEnabled = isShootingEnabled;
	}
	
	void EnableAim()
	{
		mr_model.enabled = false;
		if(weaponOutline)
		{
			weaponOutline.SetActive(false);
		}
		else
		{
			// The outline lookup is retried here in case the weapon model had no child when Start
			// ran.
			if (go_model.transform.childCount > 0)
			{
			    weaponOutline = go_model.transform.GetChild(0).gameObject;
			}
			
			if(weaponOutline)
			{
				weaponOutline.SetActive(false);
			}
		}
		
		child.SetActive(true);
	}
	
	void DisableAim()
	{
		mr_model.enabled = true;
		if(weaponOutline)
		{
			weaponOutline.SetActive(true);
		}
		else
		{
			if (go_model.transform.childCount > 0)
			{
			    weaponOutline = go_model.transform.GetChild(0).gameObject;
			}
			
			if(weaponOutline)
			{
				weaponOutline.SetActive(true);
			}
		}
		
		child.SetActive(false);
	}
}
