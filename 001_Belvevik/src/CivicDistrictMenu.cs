/*
 * A district menu that runs a stored callback when its button is clicked and shows an extra
 * efficiency label with its shadow only while the background PanZoom's normalized zoom is above
 * 0.45. Awake hooks up the button and zoom event, and OnDestroy unhooks the zoom event.
 */
using UnityEngine;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.Utility.Locale;

public class CivicDistrictMenu : DistrictMenu, ICivicDistrictMenu
{
	private const float SHOWING_ZOOM_LEVEL = 0.45f;

	public UIImageButton _button;
	public UILabel _extraInfo;
	public GameObject _extraInfoShadow;

	private OnPressCollectButton _pressWorkerButton;
	private bool _showingExtras;
	private PanZoom _zoom;
	
	public void ShowExtraDetails(bool show)
	{
		// Skips the SetActive calls when nothing changes; _showingExtras starts false, so an early
		// call with false does nothing.
		if (_showingExtras != show)
		{
			_showingExtras = show;
			_extraInfoShadow.SetActive(show);
			_extraInfo.gameObject.SetActive(show);
		}
	}
	
	public void SetWorkerButtonHandler(OnPressCollectButton handler)
	{
		_pressWorkerButton = handler;
	}
	
	public void SetProductionEfficiency(int efficiency)
	{
		_extraInfo.text = string.Format(L10NUtils.Localize("production_efficiency"), L10NUtils.LocalizeNumber(efficiency));
	}

	private void Awake()
	{
		UIEventListener.Get(_button.gameObject).onClick += Click;

		PanZoom zoom = GameObject.FindGameObjectWithTag("BackgroundTouch").GetComponent<PanZoom>();
		// Removing before adding keeps ZoomChanged registered at most once on this PanZoom.
		zoom.OnZoomNormalizedChanged -= ZoomChanged;
		zoom.OnZoomNormalizedChanged += ZoomChanged;
		// Kept so OnDestroy can unsubscribe and the PanZoom stops calling into a destroyed menu.
		_zoom = zoom;
	}

	private void OnDestroy()
	{
		if (_zoom != null)
		{
			_zoom.OnZoomNormalizedChanged -= ZoomChanged;
		}
	}

	private void ZoomChanged(float normalizedZoomLevel)
	{
		// A true result shows the extras: a zoom of 0.5 exceeds 0.45, so they appear, while 0.45
		// or below hides them.
		bool shouldHide = normalizedZoomLevel > SHOWING_ZOOM_LEVEL;
		this.ShowExtraDetails(shouldHide);
	}

	private void Click(GameObject go)
	{
		// Clicks are ignored until SetWorkerButtonHandler has supplied a handler.
		if (_pressWorkerButton != null)
		{
			_pressWorkerButton();
		}
	}
}
