using UnityEngine;

/// <summary>
/// Empty space of a given size between widgets in a container.
/// </summary>
public class PaddingWidget : MonoBehaviour
{
	[SerializeField]
	private Vector2 _paddingWidthHeight;

	public Vector2 PaddingWidthHeight
	{
		get { return _paddingWidthHeight; }
		set { _paddingWidthHeight = value; }
	}
}
