using UnityEngine;
using UnityHelpers;

#if NGUI
public class ButtonCloseSkinPanel : MonoBehaviour
{
	public GearCategory gearCategory;
	
	public SkinPanel skinPanel;
	
	private void OnClick()
	{
		gearCategory.UpdateCurrentItem(false);
		skinPanel.Hide();
	}
}
#endif
