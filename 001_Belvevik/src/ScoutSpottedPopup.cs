/*
 * Content widget for PopupWindow about a spotted scout: SetData shows the owner name from args[1]
 * and keeps the map point from args[2], and the widget's own buttons close the frame or move to
 * that point.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;

public class ScoutSpottedPopup : MonoBehaviour, IPopupWidget
{
	[SerializeField] private UILabel _text;
    [SerializeField] private UIEventListener _closeButton;
    [SerializeField] private UIEventListener _gotoButton;

    private MapPoint _mapPoint;

    public void CloseWindow(GameObject go)
    {
		// The widget sits under the PopupWindow, so the parent object is what the state manager
		// hides.
		ClientSingleton.Instance.UIStateManager.HideUI(transform.parent.gameObject);
    }

    public void GotoScoutOwnerSettlement(GameObject go)
    {
        ClientSingleton.ShowMapPoint(_mapPoint);
    }

    public void SetData(params object[] args)
	{
        string ownerUsername = (string)args[1];
        _mapPoint = (MapPoint)args[2];
        _text.text = string.Format(L10NUtils.Localize("popup_scout_text"), ownerUsername);

        _closeButton.onClick += CloseWindow;
        _gotoButton.onClick += GotoScoutOwnerSettlement;
	}

	public bool IsImageGrayScale()
	{
		return false;
	}

    public bool ShowCloseButton()
    {
        // The frame's close button is hidden because this widget provides its own.
        return false;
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
