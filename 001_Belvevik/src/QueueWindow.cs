/*
 * Builds and runs a queue window with three sections: build, recruit and research. Each section
 * has a divider, three slot rows, an add-slot button and padding. Awoken creates a
 * QueueWindowMediator, then uses its slot counts to instantiate every row and button once, in a
 * fixed order, and puts them in _holder. After that the mediator calls SlotAdded to change which
 * widgets are active, SetSlotData to fill rows, and ClearButtonsOnComplete, addressing each row as
 * type times three plus slot. ShowUI and HideUI play the tween group and track State. DelayedRepos
 * reflows the layout 0.2 s after each change.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Shared.UI.Queues;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using System;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;

public class QueueWindow : MediatedUi, IUIManaged 
{
	[SerializeField]
	private UIEventListener _eventListener;
	
	[SerializeField]
	private DigitWidgetContainer _holder; 
		
	[SerializeField]
	private UIEventListener _selectBuilder, _selectRecruiter, _selectResearcher;
	
	[SerializeField]
	private UISprite _plusBuilder, _plusRecruiter, _plusResearcher;
	
	[SerializeField]
	private UILabel _queueFullLabel;
	
	[SerializeField]
	private UILabel _addQueueLabel;
	
	[SerializeField]
	private TweenGroup _tweenGroup;
	
	[SerializeField]
	private UIDraggablePanel _dragPanel;
	
	[SerializeField]
	private UIPanel _clippingPanel;
	
	[SerializeField] 
	private GameObject _bottomFade;
	
	[SerializeField]
    private GameObject[] _divs;

	private IUIStateManager _stateManager;

    public enum QueueState
    {
        Open,
        Closed
    };

    /// <summary>
    /// Tracks the last requested direction so that a repeated ShowUI or HideUI neither replays the
    /// tween nor replaces onFinished.
    /// </summary>
    public QueueState State { get; protected set; }
	
	/// <summary>
	/// The numeric values are also used as indexes into _divs, _addButtons and the blocks of _rows,
	/// so their order must match the widget order built in Awoken.
	/// </summary>
	public enum BuildType
	{
		BUILD = 0,
		RECRUIT = 1,
        RESEARCH = 2
	};

	/// <summary>
	/// Also used as the block size in the row index formula, through maxTypeOfSlots, which has the
	/// same value.
	/// </summary>
	private const int maxSlotCount = 3;
	
	private const int maxTypeOfSlots = 3;
		
    /// <summary>
    /// Holds nine rows in type-major order: indexes 0 to 2 are build, 3 to 5 recruit, and 6 to 8
    /// research.
    /// </summary>
    private List<BuildSlotRow> _rows = new List<BuildSlotRow>();
    
    /// <summary>
    /// One add button per type, indexed by the BuildType value.
    /// </summary>
    private List<BuildSlotAdd> _addButtons = new List<BuildSlotAdd>();

    private void SpeedupButtonClicked(GameObject go){
        // Assumes the speedup button sits directly under the row's GameObject; the collect handler
        // below looks one level higher.
        BuildSlotRow row = go.transform.parent.GetComponent<BuildSlotRow>();

		(_mediator as QueueWindowMediator).SpeedupButtonClicked(row.Id, row.CurrentGoldCost , row.ItemType);
	}
	
	private void CollectButtonClicked(GameObject go){
        // The collect button sits two levels under the row object, so a change to the prefab
        // hierarchy breaks this lookup.
        BuildSlotRow row = go.transform.parent.parent.GetComponent<BuildSlotRow>();

		(_mediator as QueueWindowMediator).CollectButtonClicked(row.Id, row.ItemType);	
	}
	
	private string GetIconName(BuildType type){
		switch(type){
		case QueueWindow.BuildType.BUILD:
			return "icon-q-build";
		case QueueWindow.BuildType.RECRUIT:
            return "icon-q-recruit";
        case QueueWindow.BuildType.RESEARCH:
            return "icon-q-research";
		}
        return string.Empty;
	}

    protected override void Awoken()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        State = QueueState.Closed;
        // Removing the handler before adding it keeps HideWindow subscribed only once if Awoken
        // runs again.
        _eventListener.onClick -= HideWindow;
        _eventListener.onClick += HideWindow;

        // The mediator has to exist before the loop, which asks it for slot counts and costs.
        ResetMediator();

        // Widgets go into this list in display order for each type: divider, three rows, add
        // button, padding.
        List<GameObject> newWidgets = new List<GameObject>(maxTypeOfSlots);
        for (int i = 0; i < maxTypeOfSlots; i++)
        {
            int buildersCurrent = (_mediator as QueueWindowMediator).GetSlotsOfType((BuildType)i);

            newWidgets.Add(_divs[i]);

            for (int j = 0; j < maxSlotCount; j++)
            {
                BuildSlotRow row = Utilities.InstantiatePrefab("BuildSlotRow").GetComponent<BuildSlotRow>();
                // Only the first row of each type gets the icon. That row is never deactivated
                // here, even when the type has zero slots.
                if (j == 0)
                {

                    row.IconName = GetIconName((BuildType)i);
                }
                else
                {
                    row.IconName = string.Empty;
                    // Rows past the unlocked count start hidden; with 2 build slots, row j = 2 is
                    // hidden and rows 0 and 1 stay visible.
                    if (j >= buildersCurrent)
                    {
                        row.gameObject.SetActive(false);
                    }
                }
                row.ItemType = (BuildType)i;
                // Gives "build", "recruit" or "research" from the enum name.
                row.LocaleKey = Enum.GetName(typeof(BuildType), i).ToLower();
                row.GetSpeedupEventListener().OnClick += SpeedupButtonClicked;
                row.GetCollectEventListener().onClick += CollectButtonClicked;

                row.SetParentPanel(_clippingPanel, _dragPanel);

                _rows.Add(row);
                newWidgets.Add(row.gameObject);
            }

            BuildSlotAdd add = Utilities.InstantiatePrefab("BuildSlotAdd").GetComponent<BuildSlotAdd>();
            add.SubscribeOnClick(AddQueueClick);
            // No cost is requested when the type is already at three slots, because that button is
            // hidden on the next lines anyway.
            if (buildersCurrent != maxSlotCount)
            {
                add.PremiumValue = (_mediator as QueueWindowMediator).GetSlotCost((BuildType)i);
            }
            add.Type = (BuildType)i;

            add.SetParentPanel(_clippingPanel, _dragPanel);

            _addButtons.Add(add);
            add.gameObject.SetActive(buildersCurrent < maxSlotCount);

            newWidgets.Add(add.gameObject);

            PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
            padding.PaddingWidthHeight = new Vector2(270, 10);
            newWidgets.Add(padding.gameObject);
        }
		_holder.AddWidgetsInOrder(newWidgets, true);
        // Unity's Invoke runs DelayedRepos by name 0.2 s later instead of right away.
        Invoke("DelayedRepos", 0.2f);
    }

    /// <summary>
    /// Recomputes visibility for all twelve rows and buttons in the same order Awoken created them,
    /// then sends the whole list to _holder at once. currentRow moves through _rows, so each type
    /// uses exactly three rows when its count is from 0 to 3. Unlike Awoken, this hides row 0 as
    /// well when a type has zero slots.
    /// </summary>
    public void SlotAdded()
    {
        List<DigitWidgetContainer.GameObjectBoolCombo> widgetsToUpdate = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        int currentRow = 0;

        int buildersCurrent = (_mediator as QueueWindowMediator).GetSlotsOfType(BuildType.BUILD);
        for (int i = 0; i < buildersCurrent; i++)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[currentRow].gameObject, true));
            currentRow++;
        }
        for (int i = buildersCurrent; i < maxSlotCount; i++)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[currentRow].gameObject, false));
            currentRow++;
        }

        if (buildersCurrent < maxSlotCount)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[0].gameObject, true));
            // A visible add button is reset and re-priced with the next slot cost, so a button
            // that was just used can be clicked again for the next unlock.
            _addButtons[0].ResetButton();
            _addButtons[0].PremiumValue = (_mediator as QueueWindowMediator).GetSlotCost(BuildType.BUILD);
        }
        else
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[0].gameObject, false));
        }

        int recruitersCurrent = (_mediator as QueueWindowMediator).GetSlotsOfType(BuildType.RECRUIT);
        for (int i = 0; i < recruitersCurrent; i++)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[currentRow].gameObject, true));
            currentRow++;
        }
        for (int i = recruitersCurrent; i < maxSlotCount; i++)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[currentRow].gameObject, false));
            currentRow++;
        }

        if (recruitersCurrent < maxSlotCount)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[1].gameObject, true));
            _addButtons[1].ResetButton();
            _addButtons[1].PremiumValue = (_mediator as QueueWindowMediator).GetSlotCost(BuildType.RECRUIT);
        }
        else
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[1].gameObject, false));
        }

        int researchersCurrent = (_mediator as QueueWindowMediator).GetSlotsOfType(BuildType.RESEARCH);
        for (int i = 0; i < researchersCurrent; i++)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[currentRow].gameObject, true));
            currentRow++;
        }
        for (int i = researchersCurrent; i < maxSlotCount; i++)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[currentRow].gameObject, false));
            currentRow++;
        }

        if (researchersCurrent < maxSlotCount)
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[2].gameObject, true));
            _addButtons[2].ResetButton();
            _addButtons[2].PremiumValue = (_mediator as QueueWindowMediator).GetSlotCost(BuildType.RESEARCH);
        }
        else
        {
            widgetsToUpdate.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[2].gameObject, false));
        }

        _holder.SetWidgetsActive(widgetsToUpdate, false);

        // The bottom fade follows whether the drag panel can scroll vertically after the change.
        _bottomFade.SetActive(_dragPanel.shouldMoveVertically);
        Invoke("DelayedRepos", 0.2f);
	}
	
	/// <summary>
	/// Forces _holder to lay out again, then gives each child BoxCollider that lacks a DragToClick
	/// one that is set to the right direction and aimed at _eventListener's object, the listener
	/// whose click calls HideWindow. Colliders that already have one are left alone, so repeated
	/// calls add nothing.
	/// </summary>
	public void DelayedRepos()
	{
		_holder.ForceReposition(true);
        BoxCollider[] colliders = this.gameObject.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider collider in colliders)
        {
            DragToClick click = collider.GetComponent<DragToClick>();
            if (click == null)
            {
                click = collider.gameObject.AddComponent<DragToClick>();
                click.SetDirection(DragToClick.Direction.DTC_RIGHT);
                click.SetTarget(this._eventListener.gameObject);
            }
        }
	}

	public void ResetMediator(){
		// Replaces any earlier mediator; the new one reads fresh queue data and registers its
		// event handlers in its constructor.
		_mediator = new QueueWindowMediator(this);
		UpdateInterval = 0.1f;
	}
	
    private void HideWindow(GameObject go)
    {
        // Hiding goes through the UI state manager rather than calling HideUI directly, so the
        // manager controls the hide.
        _stateManager.HideUI(this.gameObject);
    }

    public void HideQueue()
    {
        HideWindow(null);
    }

	private void AddQueueClick(BuildType type){
		(_mediator as QueueWindowMediator).AddQueueRow(type);
	}
	
	public void PopulateWithQueueFull(BuildColumnType type)
	{
		// Sets a fixed clip rectangle while the queue-full message is shown.
		_clippingPanel.clipRange = new Vector4(194, -219, 388, 458);
		_queueFullLabel.gameObject.SetActive(true);
		
		// For example, BuildColumnType.BUILD gives "build", which leads to keys such as
		// "queue_build_singular" and "queue_build_plural".
		string lowerType = Enum.GetName(typeof(BuildColumnType), type).ToLower();

		string singularText = L10NUtils.Localize(string.Format("queue_{0}_singular", lowerType));
        string pluralText = L10NUtils.Localize(string.Format("queue_{0}_plural", lowerType));
        string itemText = L10NUtils.Localize(string.Format("queue_{0}_item", lowerType));

		_queueFullLabel.text = string.Format(L10NUtils.Localize("queues_text"), pluralText.ToUpperDigit(), itemText, singularText);
	}
	
	public void ClearButtonsOnComplete(int typeIndex, int slotIndex)
	{
		// Rows are stored three per type, so typeIndex 2 with slotIndex 1 addresses _rows[7].
		int i = (typeIndex * maxTypeOfSlots) + slotIndex;
		_rows[i].ClearButtonsOnComplete();		
	}
	
	public void SetSlotData(int typeIndex, int slotIndex, BuildSlotRowData data)
	{
		int i = (typeIndex * maxTypeOfSlots) + slotIndex;
		_rows[i].SetData(data);		
	}

    #region IUIManaged
    public void InitUI(params object[] args)
    {
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // The layout is refreshed on every show, including when the window is already open.
        Invoke("DelayedRepos", 0.2f);

        if (State != QueueState.Open)
        {
            State = QueueState.Open;
            // Rebuilds the callback as a TweenGroup delegate with the same target and method,
            // which needs the two delegate signatures to match. When the window is already open no
            // tween plays, so the callback is never called.
            _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
            // Play(true) opens this window, which is the reverse of the side bar, where true
            // hides.
            _tweenGroup.Play( true );
        }
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        if (State != QueueState.Closed)
        {
            State = QueueState.Closed;
            _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
            _tweenGroup.Play( false );
        }
    }
    #endregion
}
