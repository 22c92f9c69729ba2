/*
 * Drives a commander card: a bust portrait from a commander atlas, the commander's name, stats,
 * and a column of child widgets that Init instantiates. Init must run before SetCommanderData or a
 * roster switch in SetVisualsState, because it creates the child widgets and the four visibility
 * lists they use. SetVisualsState only calls Init when entering CVS_PICKED. The visual state,
 * together with the commander's locked and healing flags, picks which list the column shows.
 * Changes only set flags; LateUpdate then repositions the column once and, when asked, re-applies
 * the portrait material. Clicks go to the owner through the Enlist, Add and Remove delegates, or
 * open the info popup or the army management screen.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using UnityEngine;
using System.Collections.Generic;

public class CommanderVisuals : MonoBehaviour, IDigitScrollWidget
{
	/// <summary>
	/// Carries the arguments for SetCommanderData when the card is filled through SetData or
	/// UpdateData as data[0].
	/// </summary>
	public class CommanderVisualsData
	{
		public CommanderData CommanderData;
		public int NumFreeSlots;
		public Belvevik.Kotr.Model.Resources CurrentResources;
		public UIAtlas CommanderAtlas;
	}

	/// <summary>
	/// Receives the Id of this card's CommanderData.
	/// </summary>
	public delegate void CommanderActionDelegate(int commanderId);

    [SerializeField]
    private UIPanel _ourPanel;
    [SerializeField]
    private DigitWidgetContainer _reverseOverlayColumn;
    [SerializeField]
    private UITexture _commanderImage;
    [SerializeField]
    private UILabel _commanderName;
    [SerializeField]
    private UIEventListener _infoListener;
    [SerializeField]
    private UIEventListener _pictureListener;
    [SerializeField]
    private UISprite _backgroundImage;
    [SerializeField]
    private GameObject _textBackgroundHolder;
    [SerializeField]
    private GameObject _radialTopShadowHolder;
    [SerializeField]
    private UIPanel _bgPanel;
	[SerializeField]
	private Shader _normalShader;
	[SerializeField]
	private Shader _lockedShader;
    /// <summary>
    /// Set by the owner; every click handler checks for null first, so an unset delegate makes its
    /// button do nothing.
    /// </summary>
    public CommanderActionDelegate EnlistDelegate;
    public CommanderActionDelegate AddDelegate;
    public CommanderActionDelegate RemoveDelegate;
    private CommanderData _commanderData;
    private CommanderInfo _commanderInfo;
    private ArmyPoints _armyPoints;
    private HealingCommanderBar _healCommanderBar;
    private CommanderStatsWidget _commanderStats;
    private RosterManagementWidget _managementWidget;
    private BuyCommanderWidget _buyCommanderWidget;
    private IUIStateManager _stateManager;
    private int _index = -1;
    /// <summary>
    /// Set whenever the column's visible widgets may have changed. LateUpdate does one
    /// ForceReposition and clears it, so several changes in one frame cost a single reposition.
    /// </summary>
    private bool _repositionColumnNow;
    /// <summary>
    /// Starts at CVS_UNSET, the enum's first value, so the first SetVisualsState call with
    /// CVS_ROSTER or CVS_PICKED always counts as a change.
    /// </summary>
    private CommanderVisualsState _state;
    private CommanderVisualsRosterState _rosterState;
    /// <summary>
    /// Name of the shader the portrait had at its last FixImage refresh; setting it to null forces
    /// the next FixImage to refresh even if the shader is unchanged.
    /// </summary>
    private string _lastShader;
    /// <summary>
    /// Atlas from the latest SetCommanderData; LateUpdate needs it for the deferred material
    /// refresh and does nothing until it is set.
    /// </summary>
    private UIAtlas _atlas;

    /// <summary>
    /// Toggles the portrait texture off and on, but only when an atlas is given and the shader name
    /// differs from the one last refreshed. For example, a locked commander followed by an unlocked
    /// one swaps the shader and triggers one toggle; the same commander twice triggers none.
    /// </summary>
    private void FixImage(UIAtlas commanderAtlas)
    {
        if (commanderAtlas != null &&
            _lastShader != _commanderImage.shader.name)
        {
            _commanderImage.enabled = false; _commanderImage.enabled = true;
            _lastShader = _commanderImage.shader.name;
        }
    }

    public void SetCommanderData(CommanderData commanderData, int numFreeSlots = 0, Belvevik.Kotr.Model.Resources currentResources = null, UIAtlas commanderAtlas = null)
    {
        if (commanderAtlas == null)
        {
            this._refreshMaterial = this._refreshMaterial && commanderAtlas == null;
        }
        // With no atlas supplied, the shared commander busts atlas is loaded from the asset
        // bundle.
        if (commanderAtlas == null)
        {
            commanderAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_busts_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        }
        _atlas = commanderAtlas;
        _commanderData = commanderData;
		// In roster state, a locked commander gets the enlist list, which shows the buy widget. An
		// unlocked one gets the healing list if its Commander is healing, and the normal manage
		// list otherwise.
		if (_state == CommanderVisualsState.CVS_ROSTER)
        {
            if (commanderData.IsLocked)
            {
                _rosterState = CommanderVisualsRosterState.CVRS_LOCKED;
                _reverseOverlayColumn.SetWidgetsActive(_rosterViewNormalEnlist, true);
            }
            else
            {
                _rosterState = CommanderVisualsRosterState.CVRS_MANAGE;
                // Commander may be null; that case picks the normal manage list.
                if (_commanderData != null && _commanderData.Commander != null && _commanderData.Commander.IsHealing)
                {
                    _reverseOverlayColumn.SetWidgetsActive(_rosterViewHealingManageRoster, true);
                }
                else
                {
                    _reverseOverlayColumn.SetWidgetsActive(_rosterViewNormalManageRoster, true);
                }
            }
            
        }
        _commanderInfo.SetCommanderData(commanderData);
        _healCommanderBar.SetData(commanderData);

		// The locked shader marks locked commanders. The next two lines bind the atlas's main
		// texture and its _AlphaTex texture onto the portrait material.
		_commanderImage.shader = (commanderData.IsLocked ? _lockedShader : _normalShader);
		_commanderImage.mainTexture = commanderAtlas.spriteMaterial.mainTexture;
		_commanderImage.material.SetTexture("_AlphaTex", commanderAtlas.spriteMaterial.GetTexture("_AlphaTex"));
		// Sprite names follow the id; for example, Id 7 looks up "commander_bust_7".
		string sprite = "commander_bust_" + commanderData.Id;
		UIAtlas.Sprite cSprite = commanderAtlas.GetSprite(sprite);
		// If the atlas has no such sprite, the UV rect and size stay as they were from the
		// previous commander.
		if (cSprite != null)
		{
			_commanderImage.uvRect = cSprite.outer;
			// The size in pixels is the normalized rect times the atlas size, rounded up; for
			// example, a rect width of 0.25 on a 1024-pixel atlas gives 256.
			_commanderImage.width = Mathf.CeilToInt(cSprite.outer.width * commanderAtlas.texture.width);
			_commanderImage.height = Mathf.CeilToInt(cSprite.outer.height * commanderAtlas.texture.height);
		}
        this.FixImage(commanderAtlas);

        // The name key is "commander_name_CMD_" plus the id; for example, Id 7 gives
        // "commander_name_CMD_7".
        _commanderName.text = L10NUtils.Localize("commander_name_"+"CMD_" + commanderData.Id);
        _commanderStats.SetAll(commanderData.Spec.TroopAttackBonuses);
        _commanderInfo.SetCommanderData(commanderData);
        if (_state == CommanderVisualsState.CVS_ROSTER)
        {
            _managementWidget.SetCommanderData(commanderData, numFreeSlots);
            _backgroundImage.useGradientColors = false;
            // The background is blue when rostered and red otherwise, but it is only visible for
            // rostered or injured commanders. So the red shows only for injured commanders who are
            // not rostered. The radial shadow follows the background's visibility.
            _backgroundImage.color = commanderData.IsRostered ? (Color)new Color32(41, 162, 216, 255) : Utilities.KOTR_Red_Color;
            _backgroundImage.enabled = commanderData.IsRostered || (commanderData.Commander != null && commanderData.Commander.IsInjured);
            _radialTopShadowHolder.SetActive(_backgroundImage.enabled);
            _textBackgroundHolder.SetActive(true);
            _textBackgroundHolder.transform.localPosition = new Vector3(0f, 0f, 0f);
            // Rostered commanders show USED with their ArmyPointsUsed (0 when CommanderStats is
            // missing). Others show AVAILABLE, both measured against the level's ArmyPoints.
            _armyPoints.SetData(commanderData.IsRostered ? ArmyPoints.ArmyPointsState.USED : ArmyPoints.ArmyPointsState.AVAILABLE, commanderData.CommanderStats != null ? commanderData.CommanderStats.ArmyPointsUsed : 0, commanderData.Level.ArmyPoints);
            if (commanderData.IsLocked)
            {
                // Only locked commanders fill the buy widget; currentResources may be null when
                // the caller left out the optional argument.
                _buyCommanderWidget.SetData(commanderData.Spec.Cost, currentResources);
            }
        }
        else
        {
            // In picked state the gradient colour follows the commander's state. Blue stays when
            // Commander is null or the state is not one of the five listed, and injury overrides
            // any state with red.
            _backgroundImage.useGradientColors = true;
            Color c = new Color32(41, 162, 216, 255);
            if (commanderData.Commander != null)
            {
                switch (commanderData.Commander.State)
                {
                    case CommanderState.DEFENDING:
                        c = Utilities.KOTR_Green_Color;
                        break;
                    case CommanderState.ATTACKING:
                        c = Utilities.KOTR_Red_Color;
                        break;
                    case CommanderState.HOLDING:
                        c = Utilities.KOTR_Alliance_Own_Color;
                        break;
                    case CommanderState.RETURNING:
                        c = Color.white;
                        break;
                    case CommanderState.TRAVELLING:
                        c = Utilities.KOTR_Blue_Color;
                        break;
                }

                if (commanderData.Commander.IsInjured)
                {
                    c = Utilities.KOTR_Red_Color;
                }
            }
            _backgroundImage.color = c;
            _backgroundImage.useGradientColors = true;
            _reverseOverlayColumn.SetWidgetsActive(this._pickedViewNormal, false);
            _textBackgroundHolder.SetActive(true);
            // The picked view moves the text background 100 units down, where the roster view
            // keeps it at the origin.
            _textBackgroundHolder.transform.localPosition = new Vector3(0f, -100f, 0f);
        }
        // Whatever branch ran, the column is repositioned once in the next LateUpdate.
        _repositionColumnNow = true;
    }

    public GameObject GetCommanderImageObject()
    {
        return this._commanderImage.gameObject;
    }

    public GameObject GetCommanderStatsObject()
    {
        return this._commanderStats.gameObject;
    }

    /// <summary>
    /// Needs _stateManager from Init. It opens an animated popup that builds "CommanderInfoPopup"
    /// with the current commander data.
    /// </summary>
    private void OnInfoClick(GameObject go)
    {
        var data = new ControllerData();

        data.TypeOfUI = UITypes.POPUP;
        data.Animated = true;
        var go2 = _stateManager.InstantiateUI("PopupWindow", data,
            new object[] {"CommanderInfoPopup", _commanderData});
        _stateManager.ShowUI(go2);
    }

    public void SetParentPanel(UIPanel parentPanel)
    {
        // Without a parent, cascade clipping is turned off on the card panel, the background panel
        // and the buy widget's panel, and the card panel is cycled off and on.
        if (parentPanel == null)
        {
            _ourPanel.cascadeClipping = false;
            _bgPanel.cascadeClipping = false;
            _ourPanel.enabled = false;
            _ourPanel.enabled = true;
            this._buyCommanderWidget.GetComponent<UIPanel>().cascadeClipping = false;
        }
        else
        {
            // With a parent, all three panels clip against it. The buy widget's panel comes from
            // the widget Init creates, so Init must have run.
            _ourPanel.cascadeClipping = true;
            _ourPanel.parentClippingPanel = parentPanel;
            _bgPanel.cascadeClipping = true;
            _bgPanel.parentClippingPanel = parentPanel;
            this._buyCommanderWidget.GetComponent<UIPanel>().cascadeClipping = true;
            this._buyCommanderWidget.GetComponent<UIPanel>().parentClippingPanel = parentPanel;
        }
    }

    private void LateUpdate()
    {
        // Deferred refresh: clearing _lastShader makes FixImage toggle the portrait even when the
        // shader name is unchanged. It runs only once an atlas has been set.
        if (this._refreshMaterial && this._atlas != null)
        {
            this._refreshMaterial = false;
            this._lastShader = null;
            this.FixImage(this._atlas);
        }
        if (_repositionColumnNow)
        {
            _reverseOverlayColumn.ForceReposition(true);
            _repositionColumnNow = false;
        }
    }

    public void SetVisualsState(CommanderVisualsState newState)
    {
        // Repeating the current state does nothing, so Init runs only on a switch into CVS_PICKED.
        // CVS_ROSTER chooses between the healing and normal manage lists but never the enlist
        // list, which only SetCommanderData chooses. CVS_UNSET changes just the stored state.
        if (_state != newState)
        {
            _state = newState;
            switch (_state)
            {
                case CommanderVisualsState.CVS_PICKED:
                    Init();
                    _reverseOverlayColumn.SetWidgetsActive(_pickedViewNormal, true);
                    break;
                case CommanderVisualsState.CVS_ROSTER:
                    if (_commanderData != null && _commanderData.Commander != null && _commanderData.Commander.IsHealing)
                    {
                        _reverseOverlayColumn.SetWidgetsActive(_rosterViewHealingManageRoster, true);
                    }
                    else
                    {
                        _reverseOverlayColumn.SetWidgetsActive(_rosterViewNormalManageRoster, true);
                    }
                    break;
            }
            _repositionColumnNow = true;
        }
    }

    private void HandleEnlistClick(GameObject go)
    {
        if (EnlistDelegate != null)
        {
            // Marks that the next network completion should schedule a portrait material refresh.
            this._refreshOnNetwork = true;
            EnlistDelegate(_commanderData.Id);
        }
    }

    private void HandleAddClick(GameObject go)
    {
        if (AddDelegate != null)
        {
            AddDelegate(_commanderData.Id);
        }
    }

    private void HandleRemoveClick(GameObject go)
    {
        if (RemoveDelegate != null)
        {
            RemoveDelegate(_commanderData.Id);
        }
    }

    private void HandleViewClick(GameObject go)
    {
        // Only a rostered commander with a positive Commander id opens the commanders screen in
        // ARMY_MANAGEMENT mode, focused on that commander. Every other case, including missing
        // data, falls back to the info popup.
        if (this._commanderData != null && this._commanderData.Commander != null &&
            this._commanderData.Commander.Id > 0 && this._commanderData.IsRostered)
        {
            CommanderScreenArgs args;
            args = new CommanderScreenArgs() {commanderIdToShow = _commanderData.Commander.Id};
            Belvevik.Kotr.Events.CommandersScreenEvent.TriggerSetScreenMode(CommandersScreen.ScreenMode.ARMY_MANAGEMENT,
                                                                         true, args);
        }
        else
        {
            this.OnInfoClick(go);
        }
    }

    /// <summary>
    /// Passes completion on to the management and buy widgets. If an enlist was pending, it turns
    /// that into a material refresh for the next LateUpdate.
    /// </summary>
    public void NotifyNetworkActivityComplete()
    {
        this._managementWidget.NotifyNetworkActivityComplete();
        this._buyCommanderWidget.NotifyNetworkActivityComplete();
        if (this._refreshOnNetwork)
        {
            this._refreshOnNetwork = false;
            this._refreshMaterial = true;
        }
    }

    /// <summary>
    /// Points the picture's click at HandleViewClick in place of the info popup, and removes any
    /// UIForwardEvents component on the picture. Removing HandleViewClick before adding it keeps
    /// one subscription across repeated calls.
    /// </summary>
    public void SetBGClickToArmyView()
    {
        _pictureListener.onClick -= OnInfoClick;

        if (_pictureListener.GetComponent<UIForwardEvents>() != null)
            Destroy(_pictureListener.GetComponent<UIForwardEvents>());

        _pictureListener.onClick -= HandleViewClick;
        _pictureListener.onClick += HandleViewClick;
    }

    /// <summary>
    /// Appends a PaddingWidget of the given size to the list and returns its object, so the
    /// visibility lists can refer to the same instance.
    /// </summary>
    private GameObject AddPadding(List<GameObject> widgets, int width, int height)
    {
        PaddingWidget paddingWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
        paddingWidget.PaddingWidthHeight = new Vector2(width, height);
        widgets.Add(paddingWidget.gameObject);
        return paddingWidget.gameObject;
    }

    /// <summary>
    /// Creates the child widgets and appends them in the order they are handed to
    /// AddWidgetsInOrder: buy, management, army points, healing bar, info, a 210×15 padding, a
    /// 210-wide divider, a second 210×15 padding, then stats. The buy widget starts inactive.
    /// </summary>
    public void Init()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        List<GameObject> widgets = new List<GameObject>();

        this._buyCommanderWidget = Utilities.InstantiatePrefab("BuyCommanderWidget").GetComponent<BuyCommanderWidget>();
        this._buyCommanderWidget.gameObject.SetActive(false);
        widgets.Add(this._buyCommanderWidget.gameObject);

        this._managementWidget = Utilities.InstantiatePrefab("RosterManagementWidget").GetComponent<RosterManagementWidget>();
        widgets.Add(this._managementWidget.gameObject);

        _armyPoints = Utilities.InstantiatePrefab("ArmyPoints").GetComponent<ArmyPoints>();
        // Clicking the army points goes the same way as the view button.
        _armyPoints.GetEventListener().onClick += HandleViewClick;
        widgets.Add(_armyPoints.gameObject);

        _healCommanderBar = Utilities.InstantiatePrefab("HealingCommanderBar").GetComponent<HealingCommanderBar>();
        widgets.Add(_healCommanderBar.gameObject);

        _commanderInfo = Utilities.InstantiatePrefab("CommanderInfo").GetComponent<CommanderInfo>();
        widgets.Add(_commanderInfo.gameObject);

        GameObject firstPadding = AddPadding(widgets, 210, 15);

        Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
        divider.SizePixelSize(210,1,false, 210);
        widgets.Add(divider.gameObject);

        GameObject secondPadding = AddPadding(widgets, 210, 15);
        
        _commanderStats = Utilities.InstantiatePrefab("CommanderStats").GetComponent<CommanderStatsWidget>();
        _commanderStats.EnableBackground(false);
        widgets.Add(_commanderStats.gameObject);

        _reverseOverlayColumn.AddWidgetsInOrder(widgets, true);
		
        // Both the info button and the picture open the info popup until SetBGClickToArmyView
        // rebinds the picture.
        _infoListener.onClick += OnInfoClick;
        _pictureListener.onClick += OnInfoClick;

        _buyCommanderWidget.EnlistClickDelegate += HandleEnlistClick;
        _managementWidget.AddClickDelegate += HandleAddClick;
        _managementWidget.RemoveClickDelegate += HandleRemoveClick;
        _managementWidget.ViewClickDelegate += HandleViewClick;

        // Each of the four lists flags all nine widgets. Normal manage hides the healing bar and
        // buy widget. Healing manage shows the healing bar in place of army points. Enlist hides
        // the healing bar and management and shows the buy widget. Picked shows only stats,
        // paddings, divider and info.
        this._rosterViewNormalManageRoster = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        this._rosterViewHealingManageRoster = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        this._rosterViewNormalEnlist = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        this._pickedViewNormal = new List<DigitWidgetContainer.GameObjectBoolCombo>();

        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(firstPadding, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(secondPadding, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, false));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, false));

        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(firstPadding, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(secondPadding, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, false));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, false));

        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(firstPadding, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(secondPadding, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, false));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, false));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, true));

        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(firstPadding, true));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(divider.gameObject, true));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(secondPadding, true));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, false));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, false));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, false));
        this._pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, false));
    }

    public void SetData(object[] data)
    {
        // Only data[0] is read, and it must be a CommanderVisualsData, or the cast throws
        // InvalidCastException. UpdateData below does exactly the same.
        CommanderVisualsData v = (CommanderVisualsData)data[0];
        SetCommanderData(v.CommanderData, v.NumFreeSlots, v.CurrentResources, v.CommanderAtlas);
    }

    public void UpdateData(object[] data)
    {
        CommanderVisualsData v = (CommanderVisualsData)data[0];
        SetCommanderData(v.CommanderData, v.NumFreeSlots, v.CurrentResources, v.CommanderAtlas);
    }

    public int Index { 
        get { 
            return _index; 
        } 

        set {
            _index = value;
        }
    }

    public enum CommanderVisualsState
    {
        CVS_UNSET,
        CVS_ROSTER,
        CVS_PICKED,
    }

    private enum CommanderVisualsRosterState
    {
        CVRS_MANAGE,
        CVRS_ENLIST,
        CVRS_LOCKED,
        CVRS_LOCKED_EXPANDED,
    }

    /// <summary>
    /// These lists stay null until Init builds them.
    /// </summary>
    private List<DigitWidgetContainer.GameObjectBoolCombo> _rosterViewNormalManageRoster;
    private List<DigitWidgetContainer.GameObjectBoolCombo> _rosterViewHealingManageRoster;
    private List<DigitWidgetContainer.GameObjectBoolCombo> _rosterViewNormalEnlist;
    private List<DigitWidgetContainer.GameObjectBoolCombo> _pickedViewNormal;
    /// <summary>
    /// Starts true, so the first LateUpdate after an atlas is set refreshes the portrait even
    /// without a network completion.
    /// </summary>
    private bool _refreshMaterial = true;
    /// <summary>
    /// Set by an enlist click and consumed by NotifyNetworkActivityComplete.
    /// </summary>
    private bool _refreshOnNetwork = false;
}
