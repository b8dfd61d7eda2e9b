using UnityEngine;
using UnityHelpers;

/// <summary>
/// Message box with one confirm button. A tap on it hides the box, then calls onConfirmClick with
/// the button's object.
/// </summary>
public class ConfirmMonit : SimpleMonit
{
	public GameObject confirmButton;

	public System.Action<GameObject> onConfirmClick;

	public override void Show()
	{
		confirmButton.SafeComponent<UIButtonDelegate>().onClickHandler = OnConfirm;
		base.Show();
	}

	private void OnConfirm()
	{
		Hide();
		if (onConfirmClick != null)
		{
			onConfirmClick(confirmButton);
		}
	}
}
