/*
 * Content widget for PopupWindow that takes no data, keeps the close button and sets no image or
 * background height.
 */
using UnityEngine;

public class NoInteractionPopup : MonoBehaviour, IPopupWidget
{
	public void SetData(params object[] args)
	{
    }

	public bool IsImageGrayScale()
	{
		return false;
	}

    public bool ShowCloseButton()
    {
        return true;
    }

	public string GetTexturePath()
	{
		return string.Empty;
	}

	public float GetBgHeight()
	{
		return 0;
	}
}
