/*
 * Shows or hides content on each Toggle; hiding goes through the content's AlphaIntro.Hide when it
 * has one. Since toggled starts false, toggledOnStart shows content at Start.
 */
using UnityEngine;


public class Decoration : MonoBehaviour {
	
	public GameObject content;
	public bool toggledOnStart;
	
	private bool toggled;
	
	public void Start(){
		if (toggledOnStart){
			Toggle();
		}
	}
	
	public void Toggle(){
		toggled = !toggled;
		if(!toggled)
		{
			if(content.GetComponent<AlphaIntro>())
			{
				content.GetComponent<AlphaIntro>().Hide();
			}
			else
			{
				content.SetActive(toggled);
			}
		}
		else
		{
			content.SetActive(toggled);
		}
	}
}
