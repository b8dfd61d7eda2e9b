/*
 * Shows exactly one of two icons, soft or hard, according to the soft flag; the component removes
 * itself at Start when either icon is unassigned.
 */
using UnityEngine;

public class CurrencyIcon : MonoBehaviour
{
	public GameObject iconSoft;
	public GameObject iconHard;

	public bool soft;

	void Start ()
	{	
		if(iconSoft == null || iconHard == null)
		{
			Destroy(this);
			return;
		}
		
		UpdateIcon();
	}
	
	public void UpdateIcon()
	{
		if(soft)
		{
			iconSoft.SetActive(true);
			iconHard.SetActive(false);
		}
		else
		{
			iconSoft.SetActive(false);
			iconHard.SetActive(true);
		}
	}

	public void SetSoft(bool isSoft)
	{
		soft = isSoft;
		UpdateIcon();
	}
}
