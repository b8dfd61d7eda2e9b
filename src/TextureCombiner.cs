using UnityEngine;

/// <summary>
/// Lays textures of one size over each other, each blended over those before it by its alpha.
/// </summary>
public static class TextureCombiner
{
	/// <summary>
	/// A new texture of the combined layers; null when none is given or their sizes differ.
	/// </summary>
	public static Texture2D CombineTextures(Texture2D[] textures)
	{
		if (textures == null || textures.Length == 0 || textures[0] == null)
		{
			return null;
		}

		int width = textures[0].width;
		int height = textures[0].height;
		Color[] pixels = textures[0].GetPixels();
		for (int t = 1; t < textures.Length; t++)
		{
			if (textures[t] == null || textures[t].width != width || textures[t].height != height)
			{
				return null;
			}
			Color[] layer = textures[t].GetPixels();
			for (int i = 0; i < pixels.Length; i++)
			{
				Color blended = Color.Lerp(pixels[i], layer[i], layer[i].a);
				blended.a = Mathf.Max(pixels[i].a, layer[i].a);
				pixels[i] = blended;
			}
		}

		Texture2D combined = new Texture2D(width, height);
		combined.SetPixels(pixels);
		combined.Apply();
		return combined;
	}
}
