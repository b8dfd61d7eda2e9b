/*
 * A selectable label that swaps between normal and highlight sprites, with optional hover
 * variants. _selected keeps the logical state, while the getter reads the state back from whether
 * highlight is enabled.
 */
using UnityEngine;

public class LabelChange : UISelectBase
{
	protected bool _selected = false;
	
	public UISprite normal;
	public UISprite highlight;
	
	public UISprite hoverNormal;
	public UISprite hoverHighlight;
	
	public UILabelExt label;
	
	public override bool selected {
		get {
			return highlight ? highlight.enabled : false;
		}
		set {
			_selected = value;
			// All four sprites are turned off first so only the sprite for the new state stays
			// visible, which also clears any hover sprite.
			DisableAll();
			
			if(highlight) highlight.enabled = value;
			if(normal) normal.enabled = !value;
		}
	}
	
	/// <summary>
	/// Entering shows the hover sprite for the current state, falling back to the plain one;
	/// leaving puts the plain state back.
	/// </summary>
	public void OnHover(bool isOver)
	{
		if(!isOver)
		{
			// Re-applying the stored state through the setter removes the hover sprite and
			// restores the plain one.
			selected = _selected;
			return;
		}
		if(_selected)
		{
			if(hoverHighlight != null)
			{
				hoverHighlight.enabled = true;
			}
			else if(highlight != null)
			{
				highlight.enabled = true;
			}
		}
		else
		{
			if(hoverNormal != null)
			{
				hoverNormal.enabled = true;
			}
			else if(normal != null)
			{
				normal.enabled = true;
			}
		}
	}
	
	protected void DisableAll()
	{
		if(normal) normal.enabled = false;
		if(highlight) highlight.enabled = false;
	
		if(hoverNormal) hoverNormal.enabled = false;
		if(hoverHighlight) hoverHighlight.enabled = false;
	}
}
