using UnityEngine;

/// <summary>
/// Size a widget takes in a DigitWidgetContainer or DigitScrollList, when its own widgets do not
/// tell it.
/// </summary>
public class DigitWidgetContainerBounds : MonoBehaviour
{
	[SerializeField]
	private Rect _extents;

	public Rect Extents
	{
		get { return _extents; }
		set { _extents = value; }
	}
}
