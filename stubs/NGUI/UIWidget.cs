// Stand-in for NGUI: UIWidget, a rectangle of the interface with colour, depth, size, pivot and aspect ratio.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected AspectRatioSource mKeep = AspectRatioSource.Free;
	[SerializeField] protected Material mMat;

	/// <summary>Width divided by height; kept up to date while the ratio is free, and held when it is locked.</summary>
	public float aspectRatio = 1f;

	/// <summary>Part of the rectangle that is drawn, as fractions: left, bottom, right, top.</summary>
	public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor == value) return;
			mColor = value;
			MarkAsChanged();
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			var c = mColor;
			c.a = value;
			color = c;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth == value) return;
			mDepth = value;
			MarkAsChanged();
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			mPivot = value;
			MarkAsChanged();
		}
	}

	/// <summary>The pivot as fractions of the size: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
	public Vector2 pivotOffset
	{
		get { return GetPivotOffset(mPivot); }
	}

	public static Vector2 GetPivotOffset(Pivot p)
	{
		float x = (p == Pivot.TopLeft || p == Pivot.Left || p == Pivot.BottomLeft) ? 0f
			: (p == Pivot.TopRight || p == Pivot.Right || p == Pivot.BottomRight) ? 1f : 0.5f;
		float y = (p == Pivot.BottomLeft || p == Pivot.Bottom || p == Pivot.BottomRight) ? 0f
			: (p == Pivot.TopLeft || p == Pivot.Top || p == Pivot.TopRight) ? 1f : 0.5f;
		return new Vector2(x, y);
	}

	public AspectRatioSource keepAspectRatio
	{
		get { return mKeep; }
		set
		{
			if (mKeep == value) return;
			mKeep = value;
			if (value != AspectRatioSource.Free && mHeight > 0) aspectRatio = (float)mWidth / mHeight;
			MarkAsChanged();
		}
	}

	public int width
	{
		get { return mWidth; }
		set { SetSize(value, mKeep == AspectRatioSource.Free ? mHeight : Mathf.RoundToInt(value / aspectRatio)); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetSize(mKeep == AspectRatioSource.Free ? mWidth : Mathf.RoundToInt(value * aspectRatio), value); }
	}

	public void SetDimensions(int w, int h)
	{
		if (mKeep == AspectRatioSource.BasedOnWidth) h = Mathf.RoundToInt(w / aspectRatio);
		else if (mKeep == AspectRatioSource.BasedOnHeight) w = Mathf.RoundToInt(h * aspectRatio);
		SetSize(w, h);
	}

	/// <summary>Sets both sides as given; a free ratio follows them.</summary>
	protected void SetSize(int w, int h)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		if (mKeep == AspectRatioSource.Free) aspectRatio = (float)mWidth / mHeight;
		MarkAsChanged();
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	/// <summary>Drawn area in local space: left, bottom, right, top.</summary>
	public virtual Vector4 drawingDimensions
	{
		get
		{
			var po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			return new Vector4(
				x0 + drawRegion.x * mWidth,
				y0 + drawRegion.y * mHeight,
				x0 + drawRegion.z * mWidth,
				y0 + drawRegion.w * mHeight);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			var po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public virtual Material material
	{
		get { return mMat; }
		set
		{
			mMat = value;
			MarkAsChanged();
		}
	}

	/// <summary>The nearest panel among this object and its parents.</summary>
	public UIPanel panel
	{
		get
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var p = t.GetComponent<UIPanel>();
				if (p != null) return p;
			}
			return null;
		}
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	/// <summary>Gives the widget its natural size (a sprite's or texture's pixel size) and whole-pixel position.</summary>
	public virtual void MakePixelPerfect()
	{
		var pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
	}

	/// <summary>Sets width, height and aspect ratio to a natural size whatever the ratio setting.</summary>
	protected void SetNaturalSize(int w, int h)
	{
		mWidth = Mathf.Max(w, 2);
		mHeight = Mathf.Max(h, 2);
		aspectRatio = (float)mWidth / mHeight;
		MarkAsChanged();
	}

	protected override void OnAnchor()
	{
		var pos = transform.localPosition;
		var po = pivotOffset;
		float left = pos.x - po.x * mWidth, bottom = pos.y - po.y * mHeight;
		float right = left + mWidth, top = bottom + mHeight;

		bool l = leftAnchor != null && leftAnchor.target != null;
		bool r = rightAnchor != null && rightAnchor.target != null;
		bool b = bottomAnchor != null && bottomAnchor.target != null;
		bool t = topAnchor != null && topAnchor.target != null;

		// A single anchored side moves the rectangle; two anchored sides also size it.
		if (l) { float v = GetAnchorValue(leftAnchor, true); if (!r) right += v - left; left = v; }
		if (r) { float v = GetAnchorValue(rightAnchor, true); if (!l) left += v - right; right = v; }
		if (b) { float v = GetAnchorValue(bottomAnchor, false); if (!t) top += v - bottom; bottom = v; }
		if (t) { float v = GetAnchorValue(topAnchor, false); if (!b) bottom += v - top; top = v; }

		float w = right - left, h = top - bottom;
		if (mKeep == AspectRatioSource.BasedOnWidth)
		{
			h = w / aspectRatio;
			if (b && !t) top = bottom + h;
			else if (t && !b) bottom = top - h;
			else { float mid = (b && t) ? (bottom + top) * 0.5f : bottom + (top - bottom) * po.y; bottom = mid - h * ((b && t) ? 0.5f : po.y); top = bottom + h; }
		}
		else if (mKeep == AspectRatioSource.BasedOnHeight)
		{
			w = h * aspectRatio;
			if (l && !r) right = left + w;
			else if (r && !l) left = right - w;
			else { float mid = (l && r) ? (left + right) * 0.5f : left + (right - left) * po.x; left = mid - w * ((l && r) ? 0.5f : po.x); right = left + w; }
		}

		int iw = Mathf.Max(Mathf.RoundToInt(right - left), 2);
		int ih = Mathf.Max(Mathf.RoundToInt(top - bottom), 2);
		var newPos = new Vector3(left + po.x * iw, bottom + po.y * ih, pos.z);
		if (newPos != pos) transform.localPosition = newPos;
		if (iw != mWidth || ih != mHeight)
		{
			mWidth = iw;
			mHeight = ih;
			if (mKeep == AspectRatioSource.Free) aspectRatio = (float)mWidth / mHeight;
			MarkAsChanged();
		}
	}
}
