using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Lumberjack;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.UI.Widget.API;

/// <summary>
/// Abstract base class for a district menu.
/// </summary>
public abstract class DistrictMenu : MonoBehaviour, IDistrictMenu
{
	private const float WORKERS_X_OFFSET = -250f;
	private const float WORKERS_Y_OFFSET = 120f;
	/// <summary>
	/// There are two icons we can use in any district menu, the workers icon and the
	/// upgrades icon.
	/// </summary>
	protected const string WORKER_ICON = "radial_icon_manage_workers";
	protected const string UPGRADES_ICON = "radial_icon_buildings";

	public GameObject _defendedIcon;

	protected OnDisplaySetWorkers setWorkersHandler;
	protected OnDisplayUpgradeBuilding showUpgradesHandler;

	protected Dictionary<string, string> _iconNames;

	public TweenGroup _tweenGroup;

	public FullScreenMenuOpen _fullScreenMenuOpenHandler;
	public FullScreenMenuClose _fullScreenMenuCloseHandler;

	protected PanZoom _panZoom;
	protected float _zoomMaxLimt;
	protected string _menuId;
	protected SettlementManager _settlementManager;

	protected OnDistrictMenuPressed _menuPressedHandler;
	protected OnDistrictMenuDismissed _menuDismissedHandler;

	protected bool _isShown = false;

	public void ShowDefended(bool defended)
	{
		_defendedIcon.SetActive(defended);
	}

	public string MenuId
	{
		get { return _menuId; }
	}

	public void SetWorkersHandler (OnDisplaySetWorkers handler)
	{
		setWorkersHandler = handler;
	}

	public void SetUpgradesHandler (OnDisplayUpgradeBuilding handler)
	{
		showUpgradesHandler = handler;
	}

	void Start ()
	{
		if( _tweenGroup != null ) 
		{
			_tweenGroup.Play( true );
		}
		Started();
	}

	/// <summary>
	/// Virtual method that you can override to do extra startup stuff.
	/// </summary>
	protected virtual void Started()
	{
		// Started by name, so the coroutine can only be stopped by that same string name.
		StartCoroutine( "SetHelpLabel" );
	}

	private IEnumerator SetHelpLabel()
	{
		// Waits one frame so child HelpLabels created during setup exist before the search;
		// inactive ones are included.
		yield return new WaitForEndOfFrame();
		HelpLabel[] labels = GetComponentsInChildren<HelpLabel>( true );
		HelpLabel lbl = labels.Length > 0 ? labels[ 0 ] : null;
		if( lbl != null ) 
		{
			// The key depends on _menuId, so SetupMenu must run before this coroutine resumes.
			lbl.SetText( "settlement_district_"+_menuId );
			lbl.gameObject.SetActive( true );
		}
	}

	public virtual void Appear()
	{
	}

	public virtual void SetupMenu( string menuId, SettlementManager settlementManager )
	{
		_menuId = menuId;
		_settlementManager = settlementManager;

		_panZoom = GameObject.FindGameObjectWithTag ("BackgroundTouch").GetComponent<PanZoom>();
		// Removing before adding keeps a single subscription when SetupMenu runs more than once on
		// the same menu.
		_panZoom.OnZoomValueChanged -= CorrectZoom;
		_panZoom.OnZoomValueChanged += CorrectZoom;
		// Runs the zoom check once at setup so a menu already marked shown is dismissed without
		// waiting for the next zoom change.
		CorrectZoom( _panZoom.GetZoom() );

		var uiModel = Belvevik.Kotr.Services.ClientSingleton.Instance.UiModel;
		var districtConfig = uiModel.GetDistrictByName( _menuId );
		// A district whose flag building has no upgrades entry only logs an error; the menu is
		// still set up, just without flag assets.
		try
		{
			var upgradeConfig = uiModel.ClientConfig.Upgrades[districtConfig.FlagBuilding];

			foreach (var assetConfig in upgradeConfig.AssetsToShow)
			{
				var collider = Belvevik.Kotr.Services.ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(assetConfig, gameObject, false, true);
				// The added flag assets get their colliders disabled so they take no touches.
				collider.enabled = false;
			}
		}
		catch (System.Collections.Generic.KeyNotFoundException)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("Could not find key in client config for flag {0}", districtConfig.FlagBuilding));
		}
	}

	void FlagClicked( GameObject go )
	{
		if( _menuPressedHandler != null ) 
		{
			_menuPressedHandler();
		}
	}

	/**
	 * The FullScreenMenuOpenHandler is a handler that will have implementation
	 * in MenuCommonActivator.cs. Since the object containing this script does
	 * not reference the script holding the handler, we are doing assignments 
	 * in the script holding the handler in MenuCommonActivator.cs.
	 */
	public void SetFullScreenMenuOpenHandler( FullScreenMenuOpen handler ) 
	{
		_fullScreenMenuOpenHandler = handler;
	}
	
	/**
	 * The FullScreenMenuCloseHandler is a handler that will have implementation
	 * in MenuCommonActivator.cs. Since the object containing this script does
	 * not reference the script holding the handler, we are doing assignments 
	 * in the script holding the handler in MenuCommonActivator.cs.
	 */
	public void SetFullScreenMenuCloseHandler( FullScreenMenuClose handler ) 
	{
		_fullScreenMenuCloseHandler = handler;
	}
	
	protected void HandleFullScreenOpen( ShowableWidget widget ) 
	{
		if( _fullScreenMenuOpenHandler != null ) 
		{
			_fullScreenMenuOpenHandler();
		}
	}
	
	protected void HandleFullScreenClose( ShowableWidget widget ) 
	{
		if( _fullScreenMenuCloseHandler != null ) 
		{
			_fullScreenMenuCloseHandler();
		}
	}
	
	/// <summary>
	/// Any zoom change while the menu is shown dismisses it; the zoom value itself is ignored.
	/// </summary>
	protected void CorrectZoom( float sceneZoom )
	{
		if( _isShown && _menuDismissedHandler != null ) 
		{
			_menuDismissedHandler();
		}
	}

	public void SetMenuPressedHandler( OnDistrictMenuPressed handler ) 
	{
		_menuPressedHandler = handler;
	}

	public void SetMenuDismissedHandler( OnDistrictMenuDismissed handler )
	{
		_menuDismissedHandler = handler;
	}
	
	public void SetShown( bool status )
	{
		_isShown = status;
	}
}
