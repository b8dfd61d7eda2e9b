// Stand-in for NGUI: UIProgressBar and UISlider, a 0..1 value shown by a foreground widget.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected float mValue = 1f;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	/// <summary>More than 1: the value snaps to that many evenly spaced steps.</summary>
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set
		{
			mFG = value;
			ForceUpdate();
		}
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			float before = this.value;
			mValue = v;
			if (before == this.value) return;
			ForceUpdate();
			if (current == null)
			{
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = null;
				}
			}
		}
	}

	/// <summary>Alpha of the foreground and background.</summary>
	public float alpha
	{
		get
		{
			if (mFG != null) return mFG.alpha;
			if (mBG != null) return mBG.alpha;
			return 1f;
		}
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;
		}
	}

	protected virtual void Start()
	{
		ForceUpdate();
	}

	/// <summary>
	/// Shows the value: a filled sprite foreground gets it as fill amount, any other foreground
	/// draws that share of its rectangle in the fill direction.
	/// </summary>
	public void ForceUpdate()
	{
		if (mFG == null) return;
		float v = value;
		var sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillAmount = v;
			return;
		}
		switch (fillDirection)
		{
			case FillDirection.RightToLeft: mFG.drawRegion = new Vector4(1f - v, 0f, 1f, 1f); break;
			case FillDirection.BottomToTop: mFG.drawRegion = new Vector4(0f, 0f, 1f, v); break;
			case FillDirection.TopToBottom: mFG.drawRegion = new Vector4(0f, 1f - v, 1f, 1f); break;
			default: mFG.drawRegion = new Vector4(0f, 0f, v, 1f); break;
		}
		mFG.MarkAsChanged();
	}
}

public class UISlider : UIProgressBar
{
}
