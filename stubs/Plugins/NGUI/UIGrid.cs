// Stand-in for NGUI's UIGrid, UIDraggablePanel and UIDragPanelContents: a grid lays its active children out
// in cells in child order; a draggable panel keeps the item index it is snapped to (no dragging happens).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public delegate void OnReposition(GameObject grid);

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public OnReposition onReposition;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition() { Reposition(false); }

	/// <summary>Places each active child in its cell, in child order (in name order when sorted): along the
	/// line, then the next line (x grows right, y grows down), maxPerLine cells a line when it is set.</summary>
	public void Reposition(bool sorted)
	{
		var children = new System.Collections.Generic.List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) children.Add(child);
		if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform child in children)
		{
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition(gameObject);
	}

	public int ActiveDirectChildrenCount()
	{
		int count = 0;
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) count++;
		return count;
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnSnapFinished(int index);

	public UIScrollBar horizontalScrollBar;
	public OnSnapFinished onSnapFinished;
	public Vector3 currentMomentum = Vector3.zero;

	/// <summary>Whether a touch is holding the panel (set through its contents' OnPress).</summary>
	public bool pressed;

	int mIndex;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Items the panel snaps between: the active cells of its grid, else its active children.</summary>
	int ItemCount
	{
		get
		{
			UIGrid grid = GetComponentInChildren<UIGrid>();
			if (grid != null) return grid.ActiveDirectChildrenCount();
			int count = 0;
			foreach (Transform child in transform)
				if (child.gameObject.activeSelf) count++;
			return count;
		}
	}

	public bool atBeginning { get { return mIndex <= 0; } }
	public bool atEnd { get { return mIndex >= ItemCount - 1; } }

	/// <summary>Whether the contents are taller than the clipped area.</summary>
	public bool shouldMoveVertically
	{
		get
		{
			UIPanel p = panel;
			if (p == null || p.clipping == UIDrawCall.Clipping.None) return false;
			return NGUIMath.CalculateRelativeWidgetBounds(transform).size.y > p.clipRange.w;
		}
	}

	/// <summary>Bounds of the contents' widgets in the panel's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

	public int GetCurrentIndex() { return mIndex; }

	/// <summary>Snaps to the given item; onSnapFinished is told the index.</summary>
	public void SetCurrentIndex(int index)
	{
		mIndex = Mathf.Clamp(index, 0, Mathf.Max(0, ItemCount - 1));
		currentMomentum = Vector3.zero;
		if (onSnapFinished != null) onSnapFinished(mIndex);
	}

	public void SnapToGridNext() { SetCurrentIndex(mIndex + 1); }

	public void SnapToGridPrevious() { SetCurrentIndex(mIndex - 1); }

	public void ResetPosition() { currentMomentum = Vector3.zero; }

	public void UpdateScrollbars(bool recalculateBounds) { }
}

public class UIDragPanelContents : MonoBehaviour
{
	UIDraggablePanel mPanel;

	/// <summary>The panel dragged through this object: the one set, else the nearest above it.</summary>
	public UIDraggablePanel draggablePanel
	{
		get { return mPanel != null ? mPanel : GetComponentInParent<UIDraggablePanel>(); }
		set { mPanel = value; }
	}

	void OnPress(bool pressed)
	{
		UIDraggablePanel p = draggablePanel;
		if (p != null) p.pressed = pressed;
	}
}
