// Stand-in for NGUI: UIBasicSprite, UISprite, UITexture, UIAtlas and UISpriteData (images of the interface and their atlas).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;

	public virtual Type type
	{
		get { return mType; }
		set
		{
			if (mType == value) return;
			mType = value;
			MarkAsChanged();
		}
	}

	/// <summary>Shown part of a filled sprite, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount == v) return;
			mFillAmount = v;
			MarkAsChanged();
		}
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas == value) return;
			mAtlas = value;
			MarkAsChanged();
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName == value) return;
			mSpriteName = value;
			MarkAsChanged();
		}
	}

	/// <summary>The atlas entry of the current sprite name, or null.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>A simple or filled sprite takes its atlas entry's pixel size; sliced and tiled ones keep theirs.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		var t = type;
		if (t != Type.Simple && t != Type.Filled) return;
		var sp = GetAtlasSprite();
		if (sp != null) SetNaturalSize(sp.width, sp.height);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			if (mTexture == value) return;
			mTexture = value;
			MarkAsChanged();
		}
	}

	/// <summary>Takes the texture's pixel size.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null) SetNaturalSize(mTexture.width, mTexture.height);
	}
}

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value ?? new List<UISpriteData>(); }
	}

	/// <summary>The entry of that name, or null.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (var sp in mSprites)
			if (sp != null && sp.name == name) return sp;
		return null;
	}
}
