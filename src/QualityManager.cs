/*
 * Singleton with helpers that set Unity's quality level by index, applying expensive changes, and
 * swap low-quality textures onto materials.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityHelpers;

public class QualityManager : MonoSingleton<QualityManager>
{
	public List<Texture> LowQualityTextures = new List<Texture>();
	public List<Material> ChangeTextureOnThisMaterial = new List<Material>();

	public override void Init()
	{
	}
	
	private void SetLowQualitySetting()
	{
		QualitySettings.SetQualityLevel(1, true);
	}

	private void SetUltraLowQualitySetting()
	{
		QualitySettings.SetQualityLevel(2, true);
	}

	/// <summary>
	/// Pairs the lists by position, so LowQualityTextures needs at least as many entries. A
	/// material repeated in a row gets its later textures through SetTexture with ids 1, 2 and on:
	/// for [A, A, B], A's main texture gets t0, A gets t1 at id 1, and B's main texture gets t2.
	/// </summary>
	private void DecreaseTexturesQuality()
	{
		int i = 0;
		Material lastMat = null;
		int lastMatIndex = 0;

		foreach(Material m in ChangeTextureOnThisMaterial)
		{
			if (lastMat == m)
			{
				m.SetTexture(++lastMatIndex, LowQualityTextures[i++]);
			}
			else
			{
				m.mainTexture = LowQualityTextures[i++];
				lastMatIndex = 0;
			}
			lastMat = m;
		}
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();
	}
}
