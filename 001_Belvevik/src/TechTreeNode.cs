/*
 * Holds inspector-assigned border and image sprites for a tech tree node.
 */
using UnityEngine;

public class TechTreeNode : MonoBehaviour
{
	public UISprite _border;
	public UISprite _image;
}
