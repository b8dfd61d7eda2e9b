using UnityEngine;

public static class NGUIHelpers
{
	/// <summary>
	/// Marks the NGUI panel that draws the object (its own or the nearest parent's) for a rebuild,
	/// so widgets just shown or hidden are drawn or dropped. Works on inactive objects too.
	/// </summary>
	public static void RefreshPanelForGameObject(GameObject gameObject)
	{
		for (Transform t = gameObject.transform; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.SetDirty();
				return;
			}
		}
	}
}
