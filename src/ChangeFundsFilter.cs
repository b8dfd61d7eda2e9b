/*
 * Broadcasts this object's configured tab type as an "OnTabChange" event when it is clicked or
 * enabled, with each trigger switched on by its own flag.
 */
using UnityEngine;

public class ChangeFundsFilter : MonoBehaviour {

	public PMPurchaseController.TabType		tabType;
	public bool			onEnable;
	public bool			onClick = true;
	
	void Start(){
		Debug.Log("ChangeFundsFilter obj name is ----------------------:"+ gameObject.name);
		
	}
	
	void OnClick(){
		if(onClick)
			ChangeTab(tabType);
	}
	
	void OnEnable(){
		if(onEnable)
			ChangeTab(tabType);
	}
	
	public static void ChangeTab(PMPurchaseController.TabType tabType)
	{
		Evt<PMPurchaseController.TabType>.Dispatch("OnTabChange", tabType);
	}
	
}
