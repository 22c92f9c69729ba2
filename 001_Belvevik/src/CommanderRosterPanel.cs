/*
 * Lists commanders in a scrolling roster and forwards add, remove and enlist clicks to a mediator,
 * which calls back with UpdateCommanderPanels. The mediator is created lazily, either through
 * InitWidgetMediator or when the screen switches to roster mode. An enable flag makes Update
 * refresh the contents on the first frame the panel is active and has a mediator. Each refresh
 * also schedules a coroutine that patches the item colliders after the list has taken the new
 * data.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommanderRosterPanel : MediatedUi, IMediatedWidget
{
	[SerializeField] private DigitScrollList _itemList;
	[SerializeField] private UIPanel _itemsPanel;
	[SerializeField] private PrefabInstantiator _rosterIndicatorHolder;

	private CommanderRosterPanelMediator _rosterPanelMediator;
	private bool _forceUpdate;
	private UIAtlas _commanderAtlas;
	private RosterActiveIndicatorWidget _indicatorWidget;

	/// <summary>
	/// Creates the mediator only once; later calls do nothing while one exists. Contents refresh at
	/// once only if the panel is active; otherwise the flag set in OnEnable covers it.
	/// </summary>
	public void InitWidgetMediator()
	{
		if (_mediator == null)
		{
			_rosterPanelMediator = new CommanderRosterPanelMediator(this);
			_mediator = _rosterPanelMediator;

			NotifyNetworkActivityComplete();

			if (_mediator != null && gameObject.activeInHierarchy)
			{
				_rosterPanelMediator.UpdateContents();
			}
		}
	}

    #region IMediatedWidget Implementation
    public void DestroyWidgetMediator()
	{
		_rosterPanelMediator = null;
        RemoveMediator();
	}
	#endregion
    /// <summary>
    /// StartCoroutine runs this up to its first yield straight away, so waiting two frames lets the
    /// SetDataList call that follows in UpdateCommanderPanels take effect first. Each collider
    /// without UIDragPanelContents gets one tied to the list's draggable panel, so drags that start
    /// on an item still scroll the list.
    /// </summary>
    IEnumerator FixBoxColliders()
    {
        yield return null;
        yield return null;
        foreach (GameObject go in _itemList.GetWidgetGameObjects())
        {
            go.GetComponent<CommanderVisuals>().SetBGClickToArmyView();
            foreach (BoxCollider bo in go.GetComponentsInChildren<BoxCollider>())
            {
                if(bo.GetComponent<UIDragPanelContents>() == null)
                {
                    UIDragPanelContents panelContents = bo.gameObject.AddComponent<UIDragPanelContents>();
                    panelContents.draggablePanel = _itemList.GetDraggablePanel();
                }
            }
            
        }
    }
	protected override void Awoken()
	{
        _commanderAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_busts_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();

        // Removing before adding keeps a single subscription if Awoken runs more than once.
        CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged;
		CommandersScreenEvent.OnScreenModeChangedDelegate += OnScreenModeChanged;
        
		_itemList.WidgetName = "CommanderVisuals";
		_itemList.Init();
        var clippingPanel = _itemList.GetClippingPanel();
        // Each item widget the list created in Init is set to roster visuals and wired to the
        // click handlers here, once.
        foreach (GameObject go in _itemList.GetWidgetGameObjects())
        {
            CommanderVisuals cv = go.GetComponent<CommanderVisuals>();
            cv.SetVisualsState(CommanderVisuals.CommanderVisualsState.CVS_ROSTER);
            cv.SetParentPanel(clippingPanel);
            cv.AddDelegate += HandleAddClick;
            cv.RemoveDelegate += HandleRemoveClick;
			cv.EnlistDelegate += HandleEnlistClick;
        }
		_indicatorWidget = _rosterIndicatorHolder.InstantiatePrefab<RosterActiveIndicatorWidget>();
		_indicatorWidget.Init(6, 0);
    }

    /// <summary>
    /// The coroutine starts only while the panel is active, since Unity cannot start coroutines on
    /// an inactive object. Each commander becomes a one-element argument array, and all of them
    /// share the free slot count, resources and atlas.
    /// </summary>
    public void UpdateCommanderPanels(List<CommanderData> commanderInfos, int numFreeSlots, int numActive, Belvevik.Kotr.Model.Resources resources)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FixBoxColliders());
        }

		var commanderInfoSlots = new List<object[]>();
        foreach(CommanderData data in commanderInfos)
		{
			commanderInfoSlots.Add(new object[] { new CommanderVisuals.CommanderVisualsData
			{
				CommanderData = data,
				NumFreeSlots = numFreeSlots,
				CurrentResources = resources,
				CommanderAtlas = _commanderAtlas
			}});
		}

		_itemList.SetDataList(commanderInfoSlots);
		// Re-initialised with the active count on every update, using the same first argument as
		// in Awoken.
		_indicatorWidget.Init(6, numActive);
	}

	private void HandleEnlistClick(int commanderId)
	{
		_rosterPanelMediator.EnlistCommander(commanderId);
	}

	private void HandleAddClick(int commanderId)
	{
		_rosterPanelMediator.AddCommanderToRoster(commanderId);
	}

	private void HandleRemoveClick(int commanderId)
	{
		_rosterPanelMediator.RemoveCommanderFromRoster(commanderId);
	}

	#region Widget State Functions
	private void OnEnable()
	{
		_forceUpdate = true;
	}
    
	protected override void OnDestroy()
	{
		base.OnDestroy();
		CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged;
	}

	/// <summary>
	/// Only roster mode matters: it refreshes through the existing mediator, or creates one, which
	/// also refreshes when active.
	/// </summary>
	private void OnScreenModeChanged(CommandersScreen.ScreenMode _mode, params object[] _args)
	{
		if (_mode == CommandersScreen.ScreenMode.ROSTER)
		{
			if (_rosterPanelMediator != null)
			{
				_rosterPanelMediator.UpdateContents();
			}
			else
			{
				InitWidgetMediator();
			}
		}
	}
	/// <summary>
	/// Retries every frame until a mediator exists and the panel is active, then refreshes once and
	/// clears the flag.
	/// </summary>
	void Update()
	{
		if (_forceUpdate) // Event broadcast not received when this is turned off
		{
			if (_mediator != null && gameObject.activeInHierarchy)
			{
				_rosterPanelMediator.UpdateContents();
				_forceUpdate = false;
			}
		}
	}
	#endregion

    public void NotifyNetworkActivityComplete()
    {
        foreach (var w in _itemList.GetWidgetGameObjects())
        {
            w.GetComponent<CommanderVisuals>().NotifyNetworkActivityComplete();
        }
    }
}
