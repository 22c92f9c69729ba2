using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out its widgets one after another, in the order given: left to right when Horizontal,
/// otherwise top to bottom, starting at Offset. Inactive widgets take no room. A widget's size
/// comes from its DigitWidgetContainerBounds or PaddingWidget, else from its scale.
/// </summary>
public class DigitWidgetContainer : MonoBehaviour
{
	/// <summary>
	/// A widget and whether it should be active.
	/// </summary>
	public class GameObjectBoolCombo
	{
		public GameObject gameObject;
		public bool active;

		public GameObjectBoolCombo(GameObject go, bool isActive)
		{
			gameObject = go;
			active = isActive;
		}
	}

	[SerializeField]
	private bool _horizontal = true;

	private Vector3 _offset = Vector3.zero;

	private List<GameObject> _widgets = new List<GameObject>();

	/// <summary>
	/// Whether a reposition may be animated; the layout here is always immediate.
	/// </summary>
	public bool AnimateReposition { get; set; }

	public bool Horizontal
	{
		get { return _horizontal; }
		set
		{
			_horizontal = value;
			Reposition();
		}
	}

	public Vector3 Offset
	{
		get { return _offset; }
		set
		{
			_offset = value;
			Reposition();
		}
	}

	/// <summary>
	/// Puts the widgets under this container after the ones it holds; reposition lays them out
	/// at once.
	/// </summary>
	public void AddWidgetsInOrder(List<GameObject> widgets, bool reposition = true)
	{
		foreach (GameObject widget in widgets)
		{
			widget.transform.parent = transform;
			_widgets.Add(widget);
		}
		if (reposition)
		{
			Reposition();
		}
	}

	/// <summary>
	/// Forgets the widgets, destroying them when destroyWidgets is set.
	/// </summary>
	public void ClearWidgets(bool destroyWidgets = false)
	{
		if (destroyWidgets)
		{
			foreach (GameObject widget in _widgets)
			{
				Destroy(widget);
			}
		}
		_widgets.Clear();
	}

	/// <summary>
	/// Lays the widgets out again now (the layout is never animated here).
	/// </summary>
	public void ForceReposition(bool immediate = false)
	{
		Reposition();
	}

	/// <summary>
	/// Activates and deactivates the given widgets, then lays the container out again.
	/// </summary>
	public void SetWidgetsActive(List<GameObjectBoolCombo> widgets, bool animate)
	{
		foreach (GameObjectBoolCombo combo in widgets)
		{
			combo.gameObject.SetActive(combo.active);
		}
		Reposition();
	}

	private void Reposition()
	{
		Vector3 position = _offset;
		foreach (GameObject widget in _widgets)
		{
			if (widget == null || !widget.activeSelf)
			{
				continue;
			}
			widget.transform.localPosition = position;
			Vector2 size = GetSize(widget);
			if (_horizontal)
			{
				position.x += size.x;
			}
			else
			{
				position.y -= size.y;
			}
		}
	}

	private static Vector2 GetSize(GameObject widget)
	{
		DigitWidgetContainerBounds bounds = widget.GetComponent<DigitWidgetContainerBounds>();
		if (bounds != null)
		{
			return new Vector2(bounds.Extents.width, bounds.Extents.height);
		}
		PaddingWidget padding = widget.GetComponent<PaddingWidget>();
		if (padding != null)
		{
			return padding.PaddingWidthHeight;
		}
		return new Vector2(widget.transform.localScale.x, widget.transform.localScale.y);
	}
}
