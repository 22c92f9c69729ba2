/*
 * Converts the pixel offset into a screen-relative offset on the sibling UIAnchor, once at Start.
 */
using UnityEngine;

[RequireComponent(typeof(UIAnchor))]
public class AndroidAnchor : MonoBehaviour
{
	// Assign Y offset in pixel
	[SerializeField]
	Vector2 offsetPixels = new Vector2 (0.0f, 20.0f);
	void Start()
	{
		gameObject.GetComponent<UIAnchor>().relativeOffset =  new Vector2(offsetPixels.x/Screen.width, offsetPixels.y/Screen.height);

	}
}
