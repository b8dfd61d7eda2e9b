using UnityEngine;

/// <summary>
/// Clips a clipping panel to the filled part of a progress bar, so what it holds shows only over
/// the fill. The bar runs left to right over width pixels centred on the panel.
/// </summary>
public class ClipToProgressBar : MonoBehaviour
{
	public UIProgressBar progressBar;
	public UIPanel panel;
	public float width;

	public void Refresh()
	{
		float filled = width * progressBar.value;
		Vector4 region = panel.baseClipRegion;
		region.x = (filled - width) * 0.5f;
		region.z = filled;
		panel.baseClipRegion = region;
	}
}
