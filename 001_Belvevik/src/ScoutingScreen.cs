/*
 * Runs the screen that shows a scout report on another kingdom and lets the player send a scout or
 * view that kingdom on the world map. InitUI takes the target id, the name and an optional report,
 * builds the cost widget once, and creates a ScoutingScreenMediator. ShowUI asks the mediator
 * either for a full refresh or only for the scout cost. Public methods such as ScoutInfoUpdated,
 * UpdateCanAffordScout and SendScoutComplete then update the view. Awake wires the buttons to the
 * mediator or the UI state manager, and HideUI plays the hide tween and removes the mediator.
 */
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.View.WorldMap.Mediators;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class  ScoutingPrefabHolder : MonoBehaviour
{
    public UINetworkImageButton  SendScoutButton;
    public RadioButton ShowScoutInfoButton;
	public UILabel ScoutTextLabel;
	public UILabel LastScoutedLabel;
	public UILabel WasDetectedLabel;
	public UILabel DetectionChanceLabel;
}

public class ScoutingScreen: Belvevik.Shared.UI.MediatedUi, Belvevik.StateManager.API.IUIManaged
{
#region Fields

	public TweenGroup.AllTweensCompleted SecondaryShowCallback { get; set; }
	public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }
    
    [SerializeField]
    private UIImageButton _closeButton;

    [SerializeField]
    private TweenGroup _showHideGroup;

	[SerializeField]
	private SigilSpriteController _sigilController;

	[SerializeField]
    private UIEventListener _scoutButtonEventListener;

	[SerializeField]
    private UIEventListener _viewOnMapButton;

	[SerializeField]
	private List<ScoutedDistrictUI> _scoutedDisticts;

	[SerializeField]
	private GameObject _scoutReport;

	[SerializeField]
	private UILabel _targetKingdomName;

	[SerializeField]
	private UILabel _lastScoutLabel;

	[SerializeField]
	private UILabel _spottedLabel;

	[SerializeField]
	private UILabel _alertedChanceLabel;

	[SerializeField]
	private UILabel _scoutButtonLabel;

    [SerializeField]
    private GameObject _targetLevelBG;
    
    [SerializeField]
    private UILabel _targetLevelLabel;

	/// <summary>
	/// True while the screen shows a report that was passed to InitUI; ShowUI then skips the
	/// mediator refresh, and HideUI clears the flag.
	/// </summary>
	public bool ViewingReportFromList;

	private List<string> _districtIds;

    private Belvevik.StateManager.API.IUIStateManager _stateManager;

    #region Public Fields

    [HideInInspector]
	public string TargetKingdomId;

	[HideInInspector]
	public string TargetKingdomName;

	#endregion

#endregion

#region Constructors

	public ScoutingScreen() : base()
	{
		// This order decides which _scoutedDisticts entry shows which district: index 0 timber, 1
		// stone, 2 ore, 3 food, 4 keep.
		var districtIdList = new List<string>();
		districtIdList.Add(Utilities.DISTRICT_TIMBER_PRODUCTION);
		districtIdList.Add(Utilities.DISTRICT_STONE_PRODUCTION);
		districtIdList.Add(Utilities.DISTRICT_ORE_PRODUCTION);
		districtIdList.Add(Utilities.DISTRICT_FOOD_PRODUCTION);
		districtIdList.Add(Utilities.DISTRICT_KEEP);
		_districtIds = districtIdList;
	}

#endregion


#region Public Methods

    #region Mediatee callbacks

    /// <summary>
    /// Sends the scout through the mediator for the current TargetKingdomId; the cast needs InitUI
    /// to have created the mediator.
    /// </summary>
    private void SendScout(GameObject scoutButton)
    {
        ((ScoutingScreenMediator)_mediator).SendScout(TargetKingdomId);
    }

	/// <summary>
	/// Ends the button's network activity and leaves the button disabled.
	/// </summary>
	public void SendScoutComplete()
	{
		_sendScoutButton.OnNetworkActivityComplete();
		_sendScoutButton.SetState(UINetworkImageButton.State.kDisabled);
	}

	#endregion

    [SerializeField]
    private GameObject _sendScoutGroup;

    [SerializeField]
    private GameObject _scoutCostHolder;

    [SerializeField]
    private UINetworkImageButton _sendScoutButton;
    private ResourcesWidget _sendScoutResourceCost;

    /// <summary>
    /// Writes the spot chance and shows the cost as a bundle whose first value is silverCost and
    /// whose other values are 0. It then sets the send button to normal or disabled depending on
    /// whether kingdomResources covers that cost. _sendScoutResourceCost is created in InitUI,
    /// which must run first.
    /// </summary>
    public void UpdateCanAffordScout (int silverCost, Belvevik.Kotr.Model.Resources kingdomResources, int chanceOfSpot)
    {
        _alertedChanceLabel.text = string.Format(L10NUtils.Localize("scout_spot_chance"), L10NUtils.LocalizeNumber(chanceOfSpot));

        var cost = new ResourceBundle(silverCost, 0, 0, 0, 0, 0);

        _sendScoutResourceCost.SetCosts( cost,false );
        var canAfford = _sendScoutResourceCost.UpdateCanAfford( kingdomResources );

        if ( !canAfford )
        {
            _sendScoutButton.OnNetworkActivityComplete();
            _sendScoutButton.ForceState( UINetworkImageButton.State.kDisabled );
        }
        else
        {
            _sendScoutButton.OnNetworkActivityComplete();
            _sendScoutButton.ForceState( UINetworkImageButton.State.kNormal );
        }
    }

	#region Unity Event Overrides

	protected override void Awake()
	{
		base.Awake();

        // Removing the handler before adding it keeps at most one subscription of it per listener.
        _scoutButtonEventListener.onClick -= SendScout;
        _scoutButtonEventListener.onClick += SendScout;

        _viewOnMapButton.onClick -= OnViewOnMapClick;
        _viewOnMapButton.onClick += OnViewOnMapClick;

        _stateManager = ClientSingleton.Instance.UIStateManager;

        UIEventListener.Get(_closeButton.gameObject).onClick -= OnCloseClick;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
	}

	protected void OnCloseClick(GameObject go)
	{
		Close();
	}

	public void Close()
	{
		_stateManager.HideUI(gameObject);
	}

	private void OnViewOnMapClick(GameObject go)
	{
		((ScoutingScreenMediator)_mediator).RequestOpponentLocation(TargetKingdomId);
	}

	/// <summary>
	/// Hides this screen through the state manager before moving the map to the opponent's point.
	/// </summary>
	public void ShowOpponentOnWorldMap(MapPoint oppLocation)
	{
		_stateManager.HideUI(gameObject);
		Belvevik.Kotr.Services.ClientSingleton.ShowMapPoint(oppLocation);
	}

	public void ScoutInfoUpdated(ScoutReportData report)
	{

		if ( report == null )
		{
			// A null report hides the report panel and labels the button for a first scout.
			_scoutReport.SetActive(false);
			_scoutButtonLabel.text = L10NUtils.Localize("scouting_scout_button");
		}
		else
		{
			// A level of 0 or below hides both the level background and the level label.
			if(report.PlayerLevel > 0)
			{    
				_targetLevelBG.SetActive(true);
				_targetLevelLabel.gameObject.SetActive(true);
				_targetLevelLabel.text = L10NUtils.LocalizeNumber(report.PlayerLevel);
			}
			else
			{
				_targetLevelBG.SetActive(false);
				_targetLevelLabel.gameObject.SetActive(false);
			}

			// Marks this report as viewed in PlayerPrefs under SR_ followed by the scout time, and
			// saves at once.
			PlayerPrefs.SetString("SR_"+report.ScoutTime.ToString(), "viewed");
			PlayerPrefs.Save();

			_scoutButtonLabel.text = L10NUtils.Localize("scouting_rescout_button");
			_lastScoutLabel.text = string.Format(L10NUtils.Localize("last_scout"), L10NUtils.LocalizeTimestamp(report.ScoutTime));
			_spottedLabel.text = report.Spotted ? L10NUtils.Localize("scout_spotted") : L10NUtils.Localize("scout_not_spotted");

			// The indexes require the inspector list to hold at least five entries, in the same
			// order as _districtIds.
			_scoutedDisticts[0].Populate(report.GetDistrictScoutInfo(_districtIds[0]));
			_scoutedDisticts[1].Populate(report.GetDistrictScoutInfo(_districtIds[1]));
			_scoutedDisticts[2].Populate(report.GetDistrictScoutInfo(_districtIds[2]));
			_scoutedDisticts[3].Populate(report.GetDistrictScoutInfo(_districtIds[3]));
			_scoutedDisticts[4].Populate(report.GetDistrictScoutInfo(_districtIds[4]));

			_scoutReport.SetActive(true);
		}
	}

    public void InitUI(params object[] args)
    {
        // With fewer than two args, only a warning is logged and the screen stays unchanged.
        // args[0] and args[1] are cast to string, and args[2], if present, to ScoutReportData.
        if(args.Length < 2)
        {
            Belvevik.Lumberjack.Logger.LogUi( Belvevik.Lumberjack.LogLevel.WARN,
				string.Format("InitUI for ScoutingScreen requires all the args describing the target Kingdom to open")
			);
			return;
        }

        // The cost widget is built once and kept across later InitUI calls.
        if(_sendScoutResourceCost == null)
        {
            _sendScoutResourceCost = Utilities.InstantiatePrefab("ResourcesWidget", _scoutCostHolder, true).GetComponent<ResourcesWidget>();
            _sendScoutResourceCost.SetFlags(true,false,false,false,false);
            _sendScoutResourceCost.SetTitleActive(false);
        }

        string kingdomId = (string)args[0];
        string kingdomName = (string)args[1];

        _scoutReport.SetActive(false);

        SetTarget(kingdomId, kingdomName);

        ViewingReportFromList = false;
        if(args.Length > 2)
        {
            ViewingReportFromList = true;
            var report = (ScoutReportData)args[2];
            ScoutInfoUpdated(report);
        }
        else
        {
            _scoutButtonLabel.text = L10NUtils.Localize("scouting_scout_button");
        }

        // A mediator is created only when _mediator is null, and UpdateInterval is set at the same
        // time. ShowUI casts this mediator, so InitUI must run before ShowUI.
        if(_mediator == null)
        {
            _mediator = new ScoutingScreenMediator(this);
            UpdateInterval = 1.0f;
        }
    }

    public void SetTarget(string kingdomId, string kingdomName)
    {
        _sigilController.SetupSigilOwner(kingdomId, kingdomName, true);

        TargetKingdomId = kingdomId;
        TargetKingdomName = kingdomName;
        _targetKingdomName.text = TargetKingdomName;
    }

    public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
		// The send button starts disabled; UpdateCanAffordScout switches it to normal when the
		// cost can be paid.
		_sendScoutButton.OnNetworkActivityComplete();
		_sendScoutButton.ForceState (UINetworkImageButton.State.kDisabled);

		// A fresh target triggers a full refresh with the old report hidden. A report from the
		// list only needs its scout cost updated.
		if(!ViewingReportFromList)
		{
			_scoutReport.SetActive(false);
			((ScoutingScreenMediator)_mediator).ManualRefresh();
		}
		else
		{
			((ScoutingScreenMediator)_mediator).UpdateScoutCost();
		}

        // Resets the scale to the TweenScale start value so that the show tween begins from there.
        gameObject.transform.localScale = GetComponent<TweenScale>().from;
        // Assigning onFinished replaces any handlers from earlier shows; SecondaryShowCallback is
        // then appended.
        _showHideGroup.onFinished = callback.Invoke;
        if (SecondaryShowCallback != null)
        {
            _showHideGroup.onFinished += SecondaryShowCallback; 
        }
        _showHideGroup.Play(true);
    }

	public void HideUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
	{
		ViewingReportFromList = false;
		
		_showHideGroup.onFinished = callback.Invoke;
        if (SecondaryHideCallback != null)
        {
            _showHideGroup.onFinished += SecondaryHideCallback; 
        }		_showHideGroup.Play(false);
        // The mediator is removed right after the hide tween starts, not when the tween finishes.
        RemoveMediator();
    }
    #endregion
    #endregion
}
