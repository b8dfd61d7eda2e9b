/*
 * Forwards Unity's enable and disable messages and the OnClick message to assignable callbacks,
 * passing this GameObject. Each callback is skipped when it is unset or the component has been
 * destroyed.
 */
using System;
using UnityEngine;

public class MonoBehaviourDispatcher : MonoBehaviour
{
	public Action<GameObject> onEnable;
	public Action<GameObject> onDisable;
	public Action<GameObject> onClick;
	
	public void OnEnable()
	{
		if(onEnable != null && this != null)
		{
			onEnable(this.gameObject);
		}
	}
	
	public void OnDisable()
	{
		if(onDisable != null && this != null)
		{
			onDisable(this.gameObject);
		}
	}
	
	void OnClick()
	{
		if(onClick != null && this != null)
		{
			onClick(this.gameObject);
		}
	}
}
