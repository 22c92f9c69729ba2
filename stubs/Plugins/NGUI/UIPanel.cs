// Stand-in for NGUI's UIPanel, UIDrawCall (its clipping kinds), UIRoot and UIAnchor: settings held, no drawing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	/// <summary>Clip area: centre x, y and size z (width), w (height).</summary>
	public Vector4 clipRange = Vector4.zero;

	public float alpha = 1f;
	public bool cascadeClipping;
	public bool cascadeAlpha;
	public UIPanel parentClippingPanel;

	public void Refresh() { }
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, AlphaClip, SoftClip }
}

public class UIRoot : MonoBehaviour
{
	public int minimumHeight = 320;

	/// <summary>How much the UI is scaled up: minimumHeight / Screen.height on screens shorter than the minimum, else 1.</summary>
	public float activeScale
	{
		get { return Screen.height > 0 && Screen.height < minimumHeight ? (float)minimumHeight / Screen.height : 1f; }
	}
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;
}
