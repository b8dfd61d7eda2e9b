/*
 * Calls Invalidate(true) on the UIWidget and UIPanel on this object, when present, every
 * LateUpdate and once right away on enable, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InvalidateWidgetOnLateUpdate : MonoBehaviour
{
	private UIWidget mWidget;
	private UIPanel mPanel;
	
	void OnEnable()
	{
		mWidget = GetComponent<UIWidget>();
		mPanel = GetComponent<UIPanel>();
		LateUpdate();
	}
	
	void LateUpdate()
	{
		if (mWidget != null) {
			mWidget.Invalidate(true);
		}
		if (mPanel != null) {
			mPanel.Invalidate(true);
		}
	}
}
