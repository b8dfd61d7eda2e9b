// Stand-in for NGUI: UIRect, the base of widgets and panels, with its four side anchors.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One side's anchor: the side sits at <c>relative</c> (0 = left/bottom edge, 1 = right/top
	/// edge) of the target's rectangle plus <c>absolute</c> pixels. A target without a rectangle
	/// counts as its position.
	/// </summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		[NonSerialized] public UIRect rect;

		public AnchorPoint() { }

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>Set when the rectangle must be rebuilt (MarkAsChanged, Invalidate, SetDirty).</summary>
	[NonSerialized] public bool mChanged = true;

	public abstract float alpha { get; set; }

	/// <summary>Corners in the rectangle's own space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] localCorners { get; }

	public Vector3[] worldCorners
	{
		get
		{
			var corners = localCorners;
			for (int i = 0; i < 4; ++i) corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	public bool isAnchored
	{
		get { return IsSet(leftAnchor) || IsSet(rightAnchor) || IsSet(bottomAnchor) || IsSet(topAnchor); }
	}

	static bool IsSet(AnchorPoint a)
	{
		return a != null && a.target != null;
	}

	/// <summary>Middle points of the left, top, right and bottom edges, in the space of relativeTo (world space when null).</summary>
	public virtual Vector3[] GetSides(Transform relativeTo)
	{
		var c = worldCorners;
		var sides = new Vector3[]
		{
			Vector3.Lerp(c[0], c[1], 0.5f),
			Vector3.Lerp(c[1], c[2], 0.5f),
			Vector3.Lerp(c[2], c[3], 0.5f),
			Vector3.Lerp(c[3], c[0], 0.5f),
		};
		if (relativeTo != null)
			for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		return sides;
	}

	public virtual void Invalidate(bool includeChildren)
	{
		mChanged = true;
		if (includeChildren)
			foreach (var child in GetComponentsInChildren<UIRect>())
				child.mChanged = true;
	}

	/// <summary>Looks up again which rectangle each anchor's target holds.</summary>
	public void ResetAnchors()
	{
		ResetAnchor(leftAnchor);
		ResetAnchor(rightAnchor);
		ResetAnchor(bottomAnchor);
		ResetAnchor(topAnchor);
	}

	static void ResetAnchor(AnchorPoint a)
	{
		if (a == null) return;
		a.rect = a.target != null ? a.target.GetComponent<UIRect>() : null;
	}

	/// <summary>Moves and resizes the rectangle after its anchors now.</summary>
	public void UpdateAnchors()
	{
		if (isAnchored) OnAnchor();
	}

	/// <summary>Anchors every side to the target's edges (left/bottom to 0, right/top to 1, no offset); null removes all anchors.</summary>
	public void SetAnchor(Transform t)
	{
		SetSide(ref leftAnchor, t, 0f);
		SetSide(ref rightAnchor, t, 1f);
		SetSide(ref bottomAnchor, t, 0f);
		SetSide(ref topAnchor, t, 1f);
		ResetAnchors();
		UpdateAnchors();
	}

	static void SetSide(ref AnchorPoint a, Transform t, float relative)
	{
		if (a == null) a = new AnchorPoint(relative);
		a.target = t;
		a.relative = relative;
		a.absolute = 0;
	}

	/// <summary>Where an anchored side lies in the space of this rectangle's parent: an x for left/right, a y for bottom/top.</summary>
	protected float GetAnchorValue(AnchorPoint a, bool horizontal)
	{
		var parent = transform.parent;
		var r = a.rect != null ? a.rect : a.target.GetComponent<UIRect>();
		if (r != null && r != this)
		{
			var sides = r.GetSides(parent);
			return horizontal
				? Mathf.Lerp(sides[0].x, sides[2].x, a.relative) + a.absolute
				: Mathf.Lerp(sides[3].y, sides[1].y, a.relative) + a.absolute;
		}
		var p = parent != null ? parent.InverseTransformPoint(a.target.position) : a.target.position;
		return (horizontal ? p.x : p.y) + a.absolute;
	}

	protected abstract void OnAnchor();

	/// <summary>Anchored rectangles follow their targets every frame.</summary>
	protected virtual void Update()
	{
		if (isAnchored) OnAnchor();
	}
}
