/*
 * Makes the scroll view's clip region as wide as the screen and, after each drag, springs the view
 * to the nearest page, where pages lie width apart.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollView))]
public class ScollViewStick : MonoBehaviour
{

	private UIScrollView scrollView;
	private UIPanel panel;
	private SpringPanel springPanel;

	public float width = 850;

	void Awake()
	{
		scrollView = GetComponent<UIScrollView>();
		panel = GetComponent<UIPanel>();
		springPanel = GetComponent<SpringPanel>();
		Vector4 region = panel.baseClipRegion;
		region.z = Screen.width;
		panel.baseClipRegion = region;
		scrollView.onDragFinished += DragFinished;

	}
	void Update()
	{
	}

	void DragFinished()
	{
		if (enabled)
		{
			
			// For example, clipOffset.x of 1300 with a width of 850 gives -1.53, which rounds to
			// -2, so the target is -1700.
			springPanel.target.x = Mathf.RoundToInt(-panel.clipOffset.x / width) * width;
			springPanel.enabled = true;

		}
	}
}
