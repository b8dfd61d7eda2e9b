using UnityEngine;
using UnityHelpers;

/// <summary>
/// Message box with confirm and cancel buttons. A tap on cancel hides the box, then calls
/// onCancelClick with the button's object.
/// </summary>
public class ConfirmRejectMonit : ConfirmMonit
{
	public GameObject cancelButton;

	public System.Action<GameObject> onCancelClick;

	public override void Show()
	{
		cancelButton.SafeComponent<UIButtonDelegate>().onClickHandler = OnCancel;
		base.Show();
	}

	private void OnCancel()
	{
		Hide();
		if (onCancelClick != null)
		{
			onCancelClick(cancelButton);
		}
	}
}
