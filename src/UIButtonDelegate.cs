using UnityEngine;

/// <summary>
/// Button whose click runs onClickHandler. NGUI sends OnClick to the tapped object.
/// </summary>
public class UIButtonDelegate : MonoBehaviour
{
	public delegate void UIDelegate();

	public UIDelegate onClickHandler;

	private void OnClick()
	{
		if (onClickHandler != null)
		{
			onClickHandler();
		}
	}
}
