// Stand-in for NGUI: UIPanel, the container of widgets with its own alpha, depth and clip region.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	/// <summary>Multiplies the alpha of every widget under the panel.</summary>
	public override float alpha
	{
		get { return mAlpha; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mAlpha == v) return;
			mAlpha = v;
			SetDirty();
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth == value) return;
			mDepth = value;
			SetDirty();
		}
	}

	/// <summary>Clip rectangle before the offset: centre x, centre y, width, height; zero size means no clipping.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			if (mClipRange == value) return;
			mClipRange = value;
			SetDirty();
		}
	}

	/// <summary>Shift of the clip rectangle; a scroll moves the panel one way and the offset the other.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			SetDirty();
		}
	}

	public bool hasClipping
	{
		get { return mClipRange.z > 0f && mClipRange.w > 0f; }
	}

	/// <summary>The clip rectangle, or the screen's size round the panel when it does not clip.</summary>
	public override Vector3[] localCorners
	{
		get
		{
			float cx, cy, w, h;
			if (hasClipping)
			{
				cx = mClipRange.x + mClipOffset.x;
				cy = mClipRange.y + mClipOffset.y;
				w = mClipRange.z;
				h = mClipRange.w;
			}
			else
			{
				cx = mClipOffset.x;
				cy = mClipOffset.y;
				w = Screen.width;
				h = Screen.height;
			}
			float x0 = cx - w * 0.5f, y0 = cy - h * 0.5f, x1 = x0 + w, y1 = y0 + h;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>Marks the panel and all its widgets for rebuilding.</summary>
	public void SetDirty()
	{
		Invalidate(true);
	}

	/// <summary>A panel's rectangle is its clip region; anchors do not move it.</summary>
	protected override void OnAnchor()
	{
	}
}
