using UnityEngine;

/// <summary>
/// A line sprite inside an invisible bounds widget: the line has the given pixel size, the bounds
/// span boundsSize along the line so the layout reserves that room, and the pivot places the line
/// inside them.
/// </summary>
public class Divider : MonoBehaviour
{
	public enum FivePointPivot
	{
		Center,
		Top,
		Bottom,
		Left,
		Right
	}

	[SerializeField]
	private UISprite _image;

	[SerializeField]
	private UIWidget _bounds;

	public UISprite Image
	{
		get { return _image; }
	}

	public UIAtlas SpriteAtlas
	{
		get { return _image.atlas; }
		set { _image.atlas = value; }
	}

	public Color SpriteColor
	{
		get { return _image.color; }
		set { _image.color = value; }
	}

	/// <summary>
	/// Sizes the line to width by height pixels; a vertical divider's bounds are boundsSize high,
	/// a horizontal one's boundsSize wide.
	/// </summary>
	public void SizePixelSize(int width, int height, bool vertical, int boundsSize, FivePointPivot pivot = FivePointPivot.Center)
	{
		_image.width = width;
		_image.height = height;
		_bounds.width = vertical ? width : boundsSize;
		_bounds.height = vertical ? boundsSize : height;
		switch (pivot)
		{
			case FivePointPivot.Top:
				_image.pivot = UIWidget.Pivot.Top;
				break;
			case FivePointPivot.Bottom:
				_image.pivot = UIWidget.Pivot.Bottom;
				break;
			case FivePointPivot.Left:
				_image.pivot = UIWidget.Pivot.Left;
				break;
			case FivePointPivot.Right:
				_image.pivot = UIWidget.Pivot.Right;
				break;
			default:
				_image.pivot = UIWidget.Pivot.Center;
				break;
		}
	}
}
