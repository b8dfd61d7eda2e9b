/*
 * On start, loads two fixed textures from Resources, merges them with TextureCombiner and puts the
 * result on every Renderer of this GameObject. It needs an EquipmentManager instance and stops
 * without changes if either texture fails to load.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class PlayerGlowsAndJacket : MonoBehaviour
{
	private Texture2D combinedTexture;

	private void Start()
	{
		if (!(combinedTexture != null))
		{
			EquipmentManager instance = EquipmentManager.Instance;
			if (instance == null)
			{
				DDebug.LogError("EquipmentManager instance not exists.", LogTags.DEVELOPER);
				return;
			}
			string[] textureNames = new string[2] { "player_hands_specOps", "player_arms_brownJacket" };
			int index = 0;
			Texture2D[] textures = new Texture2D[textureNames.Length];
			foreach (string textureName in textureNames)
			{
				UnityEngine.Texture texture = Resources.Load(textureName) as UnityEngine.Texture;
				Texture2D texture2D = texture as Texture2D;
				if (texture2D == null)
				{
					DDebug.LogError("Can't load texture '" + textureName + "'.", LogTags.DEVELOPER);
					return;
				}
				textures[index++] = texture2D;
			}
			combinedTexture = TextureCombiner.CombineTextures(textures);
			if (combinedTexture == null)
			{
				DDebug.LogError("Generated texture is invalid.", LogTags.DEVELOPER);
			}
			Renderer[] components = GetComponents<Renderer>();
			foreach (Renderer renderer in components)
			{
				// Reading renderer.material gives this renderer its own material copy, so other
				// users of the shared material are unaffected.
				Material material = renderer.material;
				material.mainTexture = combinedTexture;
			}
		}
	}
}
