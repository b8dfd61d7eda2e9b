// Stand-in for NGUI: UIGrid, which lays its children out in cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	/// <summary>Which point of the laid-out block sits at the grid's origin.</summary>
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	/// <summary>Cells per row (per column when vertical); 0 puts all in one line.</summary>
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;
	/// <summary>Set to lay out again on the next frame.</summary>
	public bool repositionNow;
	public System.Comparison<Transform> onCustomSort;

	public delegate void OnReposition();
	public OnReposition onReposition;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>The children that take a cell, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		var result = new List<Transform>();
		var t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			var child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) result.Add(child);
		}
		switch (sorting)
		{
			case Sorting.Alphabetic: StableSort(result, (a, b) => string.CompareOrdinal(a.name, b.name)); break;
			case Sorting.Horizontal: StableSort(result, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
			case Sorting.Vertical: StableSort(result, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
			case Sorting.Custom: if (onCustomSort != null) StableSort(result, onCustomSort); break;
		}
		return result;
	}

	static void StableSort(List<Transform> items, System.Comparison<Transform> compare)
	{
		var indexed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < items.Count; ++i) indexed.Add(new KeyValuePair<int, Transform>(i, items[i]));
		indexed.Sort((a, b) =>
		{
			int c = compare(a.Value, b.Value);
			return c != 0 ? c : a.Key.CompareTo(b.Key);
		});
		for (int i = 0; i < items.Count; ++i) items[i] = indexed[i].Value;
	}

	/// <summary>
	/// Places the children cell by cell: left to right then downwards (downwards then to the right
	/// when vertical), each cell cellWidth wide and cellHeight high, keeping each child's z.
	/// </summary>
	public virtual void Reposition()
	{
		var children = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		var positions = new Vector3[children.Count];
		for (int i = 0; i < children.Count; ++i)
		{
			float z = children[i].localPosition.z;
			positions[i] = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (arrangement == Arrangement.Horizontal) { maxX = Mathf.Max(maxX, x); maxY = Mathf.Max(maxY, y); }
			else { maxX = Mathf.Max(maxX, y); maxY = Mathf.Max(maxY, x); }
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		var po = UIWidget.GetPivotOffset(pivot);
		float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
		float fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
		for (int i = 0; i < children.Count; ++i)
			children[i].localPosition = new Vector3(positions[i].x - fx, positions[i].y - fy, positions[i].z);

		if (onReposition != null) onReposition();
	}
}
