using UnityEngine;

/// <summary>
/// Lets a UISprite take its sprite from any of several atlases: Refresh gives the sprite the first
/// atlas that holds its current sprite name.
/// </summary>
public class AutoAtlas : MonoBehaviour
{
	public UIAtlas[] atlases;

	public void Refresh()
	{
		UISprite sprite = GetComponent<UISprite>();
		foreach (UIAtlas atlas in atlases)
		{
			if (atlas != null && atlas.GetSprite(sprite.spriteName) != null)
			{
				sprite.atlas = atlas;
				return;
			}
		}
	}
}
