using UnityEngine;

/// <summary>
/// The MoveScrollViewToBeVisible simply adds forward momentum to a UIScrollView on click
/// Usefull when used with buttons in the ScrollView Header that overlap the other widgets
/// </summary>
public class MoveScrollViewToBeVisible : MonoBehaviour
{
	public UIScrollView scrollView;
	public float momentum = -50f;
	
	private void OnClick()
	{
		scrollView.currentMomentum = new Vector3(momentum, 0f);
	}
}
