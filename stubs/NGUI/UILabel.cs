// Stand-in for NGUI: UILabel, a text widget.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeHeight,
		ResizeFreely,
	}

	[SerializeField] string mText = string.Empty;
	[SerializeField] int mFontSize = 16;
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = string.Empty;
			if (mText == value) return;
			mText = value;
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			if (mFontSize == value) return;
			mFontSize = value;
			ProcessText();
		}
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set
		{
			if (mTrueTypeFont == value) return;
			mTrueTypeFont = value;
			ProcessText();
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow == value) return;
			mOverflow = value;
			ProcessText();
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set
		{
			if (mAlignment == value) return;
			mAlignment = value;
			MarkAsChanged();
		}
	}

	/// <summary>Size the text takes when printed with this label's settings.</summary>
	public Vector2 printedSize
	{
		get
		{
			UpdateNGUIText();
			return NGUIText.CalculatePrintedSize(mText);
		}
	}

	/// <summary>Hands this label's settings to NGUIText for measuring.</summary>
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.alignment = mAlignment;
	}

	/// <summary>A label that resizes to its text takes the printed size (height only for ResizeHeight).</summary>
	protected void ProcessText()
	{
		// ShrinkContent and ClampContent only mark the label changed in this stub, unlike NGUI,
		// which shrinks the text to fit the label or cuts off what does not fit.
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
		{
			var size = printedSize;
			int w = mOverflow == Overflow.ResizeFreely ? Mathf.Max(Mathf.CeilToInt(size.x), 2) : mWidth;
			int h = Mathf.Max(Mathf.CeilToInt(size.y), 2);
			if (w != mWidth || h != mHeight)
			{
				mWidth = w;
				mHeight = h;
				if (mKeep == AspectRatioSource.Free) aspectRatio = (float)mWidth / mHeight;
			}
		}
		MarkAsChanged();
	}
}
