using UnityEngine;
using UnityHelpers;

#if NGUI
public class ButtonOpenSkinPanel : MonoBehaviour
{
	public SkinPanel skinPanel;
	
	private void OnClick()
	{
		skinPanel.gameObject.SetActive(true);
		skinPanel.Show();
	}
}
#endif
