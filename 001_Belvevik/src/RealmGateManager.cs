/*
 * Drives the realm gate overlay on the map table. Eight gate buttons and their gap objects are
 * shown or hidden from a flag set, and the table background is shifted to the current realm. Start
 * wires every gate's click to GateClicked and creates a RealmGatesMediator, which resolves where
 * each gate leads and performs the move. A click maps the pressed object to a portal flag and asks
 * for confirmation in a yes/no alert; only a confirmed answer goes through the portal.
 * _showingDialog and _targetedRegion carry state from the click to the alert callback.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.UI;
using Belvevik.Lumberjack;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class RealmGateManager : MediatedUi
{
    #region SerializeFields
    [SerializeField]
	private GameObject _mapTableFrame;

    [SerializeField]
    private UIEventListener _realmGateN1;
    [SerializeField]
    private UIEventListener _realmGateN2;
    [SerializeField]
    private UIEventListener _realmGateS1;
    [SerializeField]
    private UIEventListener _realmGateS2;
    [SerializeField]
    private UIEventListener _realmGateE1;
    [SerializeField]
    private UIEventListener _realmGateE2;
    [SerializeField]
    private UIEventListener _realmGateW1;
    [SerializeField]
    private UIEventListener _realmGateW2;
    
    [SerializeField]
    private GameObject _realmGateN1Gap;
    [SerializeField]
    private GameObject _realmGateN2Gap;
    [SerializeField]
    private GameObject _realmGateS1Gap;
    [SerializeField]
    private GameObject _realmGateS2Gap;
    [SerializeField]
    private GameObject _realmGateE1Gap;
    [SerializeField]
    private GameObject _realmGateE2Gap;
    [SerializeField]
    private GameObject _realmGateW1Gap;
    [SerializeField]
    private GameObject _realmGateW2Gap;
    #endregion
    
    /// <summary>
    /// Each gate has its own power-of-two value, so an open set can be combined with bitwise OR and
    /// tested with AND. None is the value GateClicked keeps when the clicked object matches no
    /// gate.
    /// </summary>
    public enum RealmPortals
    {
        None = 1,
        GateN1 = 2,
        GateN2 = 4,
        GateS1 = 8,
        GateS2 = 16,
        GateE1 = 32,
        GateE2 = 64,
        GateW1 = 128,
        GateW2 = 256
    };
    
    private IUIStateManager _stateManager;
    private RealmGatesMediator _realmGatesMediator;

    /// <summary>
    /// Region chosen by the last gate click, kept for ChangeRealmDialogCallback.
    /// </summary>
    private MapPoint _targetedRegion;
    /// <summary>
    /// True while a change-realm alert is open; it blocks further gate clicks until the alert is
    /// answered.
    /// </summary>
    private bool _showingDialog = false;

	void Start()
	{
		// Resets the table frame to the origin; UpdateTableBgPosition moves it to a realm later.
		_mapTableFrame.transform.localPosition = Vector3.zero;
        
		// The null checks keep the click handlers and the mediator from being set up more than
		// once.
		if (_stateManager == null)
		{
			_stateManager = ClientSingleton.Instance.UIStateManager;
		
			_realmGateN1.onClick += GateClicked;
			_realmGateN2.onClick += GateClicked;
			_realmGateS1.onClick += GateClicked;
			_realmGateS2.onClick += GateClicked;
			_realmGateE1.onClick += GateClicked;
			_realmGateE2.onClick += GateClicked;
			_realmGateW1.onClick += GateClicked;
			_realmGateW2.onClick += GateClicked;
		}
        
        if (_mediator == null)
        {
            _realmGatesMediator = new RealmGatesMediator(this);
            _mediator = _realmGatesMediator;
        }
        
        // Asks the mediator for the current gate state each time Start runs.
        _realmGatesMediator.RefreshGates();
	}
    
    private Vector3 ConvertRealmPointToTableBGPostion(MapPoint realm)
    {
        float cell = 19200f;
        float startpoint = 969540f;
        float yStartPoint = -969430f;
        // Realm (50,50) maps to the start point. Each unit of X adds 19200 and each unit of Y
        // subtracts 19200, so realm (52,49) gives (1007940, -950230, -5).
        Vector3 positionFinal = new Vector3(startpoint + ((realm.X - 50) * cell), yStartPoint - ((realm.Y - 50) * cell), -5);
        return positionFinal;
    }
        
    public void UpdateTableBgPosition(MapPoint realm)
    {
        _mapTableFrame.transform.localPosition = ConvertRealmPointToTableBGPostion(realm);
    }
    
    public void OnRealmChanged(MapPoint realm, bool isHome, RealmPortals openPortals)
    {
        ShowGatesAsOpen(openPortals);
        UpdateTableBgPosition(realm);
    }
    
    private void GateClicked(GameObject obj)
    {
        // Starts as None so that an object matching no gate falls through to the warning and opens
        // no dialog.
        RealmPortals portal = RealmPortals.None;
        if (obj == _realmGateN1.gameObject)
        {
            portal = RealmPortals.GateN1;
        }
        else if (obj == _realmGateN2.gameObject)
        {
            portal = RealmPortals.GateN2;
        }
        else if (obj == _realmGateS1.gameObject)
        {
            portal = RealmPortals.GateS1;
        }
        else if (obj == _realmGateS2.gameObject)
        {
            portal = RealmPortals.GateS2;
        }
        else if (obj == _realmGateE1.gameObject)
        {
            portal = RealmPortals.GateE1;
        }
        else if (obj == _realmGateE2.gameObject)
        {
            portal = RealmPortals.GateE2;
        }
        else if (obj == _realmGateW1.gameObject)
        {
            portal = RealmPortals.GateW1;
        }
        else if (obj == _realmGateW2.gameObject)
        {
            portal = RealmPortals.GateW2;
        }
        else
        {
            Logger.LogUi(LogLevel.WARN, "Gate not found? Go West? Life is peacefull there");
        }
        
        if (portal != RealmPortals.None && !_showingDialog)
        {
            _showingDialog = true;
            _targetedRegion = _realmGatesMediator.GetRegionLedToFrom(portal);
            Boolean isHomeRegion = _realmGatesMediator.IsHomeRegion(_targetedRegion);
            
            // The target's position in the open-region list is the number formatted into the alert
            // title.
            var worldMapIndex = WorldMapService.GetOpenRegions().IndexOf(_targetedRegion);
            
            // Home and other regions share a title but use different message texts.
            if(isHomeRegion)
            {
                Utilities.ShowAlert(Alert.AlertType.yesOrNo,
    			                     string.Format(L10NUtils.Localize("panhome_region_yesno_title"), worldMapIndex),
    			                     L10NUtils.Localize("panhome_region_yesno_home_message"),
    			                     ChangeRealmDialogCallback);
            }
            else
            {
                Utilities.ShowAlert(Alert.AlertType.yesOrNo,
    			                     string.Format(L10NUtils.Localize("panhome_region_yesno_title"), worldMapIndex),
    			                     L10NUtils.Localize("panhome_region_yesno_other_message"),
    			                     ChangeRealmDialogCallback);
            }
        }
    }
    
    public void StartingChangingRealm()
    {
    }

    private void ChangeRealmDialogCallback(Alert.Action action)
    {
        // Cleared on any answer so that the next gate click can open a new alert.
        _showingDialog = false;
        
        if (action == Alert.Action.confirmed)
        {
            // Looks up the world map manager under this key in the state manager's scene
            // components and shows a region-changing notice before the portal call.
            WorldMapManager wmm = (WorldMapManager)_stateManager.SceneComponents["WorldMapManager"];
            wmm.ShowEffectNotification(L10NUtils.Localize("worldmap_region_changing_label"), 10.0f);
            _realmGatesMediator.GoThroughPortal(_targetedRegion);
        }
    }
    
    public void ShowGatesAsOpen(RealmPortals gates)
    {
        // Each gate is tested separately against its own bit. For gates = GateN1 | GateE2 (66),
        // only N1 and E2 and their gaps become active, and every other gate and gap is
        // deactivated.
        if((gates & RealmPortals.GateN1) == RealmPortals.GateN1)
        {
            _realmGateN1.gameObject.SetActive(true);
            _realmGateN1Gap.SetActive(true);
        }
        else
        {
            _realmGateN1.gameObject.SetActive(false);
            _realmGateN1Gap.SetActive(false);
        }
        
        if((gates & RealmPortals.GateN2) == RealmPortals.GateN2)
        {
            _realmGateN2.gameObject.SetActive(true);
            _realmGateN2Gap.SetActive(true);
        }
        else
        {
            _realmGateN2.gameObject.SetActive(false);
            _realmGateN2Gap.SetActive(false);
        }
        
        if((gates & RealmPortals.GateS1) == RealmPortals.GateS1)
        {
            _realmGateS1.gameObject.SetActive(true);
            _realmGateS1Gap.SetActive(true);
        }
        else
        {
            _realmGateS1.gameObject.SetActive(false);
            _realmGateS1Gap.SetActive(false);
        }
        
        if((gates & RealmPortals.GateS2) == RealmPortals.GateS2)
        {
            _realmGateS2.gameObject.SetActive(true);
            _realmGateS2Gap.SetActive(true);
        }
        else
        {
            _realmGateS2.gameObject.SetActive(false);
            _realmGateS2Gap.SetActive(false);
        }
        
        if((gates & RealmPortals.GateE1) == RealmPortals.GateE1)
        {
            _realmGateE1.gameObject.SetActive(true);
            _realmGateE1Gap.SetActive(true);
        }
        else
        {
            _realmGateE1.gameObject.SetActive(false);
            _realmGateE1Gap.SetActive(false);
        }
        
        if((gates & RealmPortals.GateE2) == RealmPortals.GateE2)
		{
			_realmGateE2.gameObject.SetActive(true);
            _realmGateE2Gap.SetActive(true);
		}
		else
		{
            _realmGateE2.gameObject.SetActive(false);
            _realmGateE2Gap.SetActive(false);
		}
		
		if((gates & RealmPortals.GateW1) == RealmPortals.GateW1)
		{
			_realmGateW1.gameObject.SetActive(true);
            _realmGateW1Gap.SetActive(true);
		}
		else
		{
            _realmGateW1.gameObject.SetActive(false);
            _realmGateW1Gap.SetActive(false);
		}
		
        if((gates & RealmPortals.GateW2) == RealmPortals.GateW2)
		{
			_realmGateW2.gameObject.SetActive(true);
            _realmGateW2Gap.SetActive(true);
		}
		else
		{
            _realmGateW2.gameObject.SetActive(false);
            _realmGateW2Gap.SetActive(false);
		}
    }
}
