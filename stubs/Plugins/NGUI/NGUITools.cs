// Stand-in for NGUI's helpers NGUITools, NGUIMath and BetterList: the calls the game makes, done plainly.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null) return;
		foreach (Transform child in go.transform) child.gameObject.SetActive(state);
	}

	/// <summary>Colour from six hex digits (RRGGBB) starting at offset; alpha 1.</summary>
	public static Color ParseColor(string text, int offset)
	{
		int r = System.Convert.ToInt32(text.Substring(offset, 2), 16);
		int g = System.Convert.ToInt32(text.Substring(offset + 2, 2), 16);
		int b = System.Convert.ToInt32(text.Substring(offset + 4, 2), 16);
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}
}

public static class NGUIMath
{
	public static float Wrap01(float val) { return val - Mathf.FloorToInt(val); }

	/// <summary>A rectangle in pixels (y down from the top) as texture coordinates (0..1, y up).</summary>
	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		if (width == 0f || height == 0f) return rect;
		return new Rect(rect.xMin / width, 1f - rect.yMax / height, rect.width / width, rect.height / height);
	}

	/// <summary>Corners (xMin, yMin, xMax, yMax) of a clip area given as centre x, y and size z, w,
	/// moved by offset.</summary>
	public static Vector4 CreateRectFromCenterWidthHeight(Vector4 offset, Vector4 area)
	{
		float cx = offset.x + area.x, cy = offset.y + area.y;
		float hw = area.z * 0.5f, hh = area.w * 0.5f;
		return new Vector4(cx - hw, cy - hh, cx + hw, cy + hh);
	}

	/// <summary>Bounds of the active widgets at and under root, in root's local space (each widget a
	/// width by height rectangle placed by its pivot).</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		bool first = true;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			Vector2 min = PivotMin(w);
			foreach (Vector2 corner in new[] { min, min + new Vector2(w.width, w.height) })
			{
				Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(new Vector3(corner.x, corner.y, 0f)));
				if (first) { b = new Bounds(p, Vector3.zero); first = false; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	/// <summary>Bottom-left corner of the widget's rectangle relative to its own position.</summary>
	static Vector2 PivotMin(UIWidget w)
	{
		float x = 0f, y = 0f;
		switch (w.pivot)
		{
			case UIWidget.Pivot.Top: case UIWidget.Pivot.Center: case UIWidget.Pivot.Bottom: x = -0.5f; break;
			case UIWidget.Pivot.TopRight: case UIWidget.Pivot.Right: case UIWidget.Pivot.BottomRight: x = -1f; break;
		}
		switch (w.pivot)
		{
			case UIWidget.Pivot.TopLeft: case UIWidget.Pivot.Top: case UIWidget.Pivot.TopRight: y = -1f; break;
			case UIWidget.Pivot.Left: case UIWidget.Pivot.Center: case UIWidget.Pivot.Right: y = -0.5f; break;
		}
		return new Vector2(x * w.width, y * w.height);
	}
}

/// <summary>A list whose size the caller reads and whose items it indexes.</summary>
public class BetterList<T>
{
	readonly List<T> mItems = new List<T>();

	public int size { get { return mItems.Count; } }

	public T this[int i] { get { return mItems[i]; } set { mItems[i] = value; } }

	public void Add(T item) { mItems.Add(item); }

	public void Clear() { mItems.Clear(); }
}
