/*
 * Drives the keep's district menu: a recruit button and a troop total that appears only when
 * zoomed in. Awake finds the PanZoom on the "BackgroundTouch" object and subscribes to its
 * normalized zoom. Each zoom change turns the extra-info label and its shadow on or off. Clicks go
 * to whatever handler SetRecruitButtonHandler stored last.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.View.Settlement.UI.API;

/// <summary>
/// District menu derivative for the Keep.  Handles the radial menu behavior of the
/// keep meny.  Subclasses DistrictMenu.
/// </summary>
public class KeepDistrictMenu : DistrictMenu, IDistrictMenu, IKeepRadialMenu
{
	/// <summary>
	/// Normalized zoom threshold: 0.5 shows the extras, 0.45 or below hides them, because the test
	/// is strictly greater than.
	/// </summary>
	private const float SHOWING_ZOOM_LEVEL = 0.45f;
	public UIImageButton _button;
	public UILabel _extraInfo;
	public GameObject _extraInfoShadow;

	OnPressCollectButton _pressRecruitButton;
	bool _showingExtras;
	PanZoom _panZoom;

	/// <summary>
	/// Only acts when the state changes, so repeated zoom events with the same result do not touch
	/// the objects.
	/// </summary>
	public void ShowExtraDetails( bool show ) 
	{
		if( _showingExtras != show ) 
		{
			_showingExtras = show;
			_extraInfoShadow.SetActive( show );
			_extraInfo.gameObject.SetActive( show );
		}
	}

	public void SetTotalNumberToops(int total)
	{
		// The total is formatted as a localized number, not as raw digits.
		_extraInfo.text = L10NUtils.LocalizeNumber( total );
	}

	public void SetRecruitButtonHandler( OnPressCollectButton handler ) 
	{
		_pressRecruitButton = handler;
	}

	void Awake()
	{
		UIEventListener.Get(_button.gameObject).onClick += Click;
		var panZoom = GameObject.FindGameObjectWithTag("BackgroundTouch").GetComponent<PanZoom>();
		// Removing before adding prevents a double subscription if Awake runs again on the same
		// PanZoom.
		panZoom.OnZoomNormalizedChanged -= ZoomChanged;
		panZoom.OnZoomNormalizedChanged += ZoomChanged;
		_panZoom = panZoom;
	}

	void OnDestroy()
	{
		// Unsubscribes so the PanZoom does not call into a destroyed menu.
		if( _panZoom != null )
		{
			_panZoom.OnZoomNormalizedChanged -= ZoomChanged;
		}
	}

	void ZoomChanged( float normalizedZoomLevel )
	{
		var show = normalizedZoomLevel > SHOWING_ZOOM_LEVEL;
		ShowExtraDetails(show);
	}

	void Click(GameObject go)
	{
		// A click with no handler set does nothing.
		if( _pressRecruitButton != null )
		{
			_pressRecruitButton();
		}
	}
}
