using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;

/// <summary>
///     This is responsible for the handling of any events happening in the troop buttons
///     of the SelectTroopPopup. It will also load in all of the required data for the player's troops.
/// </summary>
public class TroopGrid : MonoBehaviour
{

    #region variables
    [SerializeField]
    private UILabel _descriptionLabel;
    [SerializeField]
    private UIPanel _containerPanel;
    [SerializeField]
    private UIPanel _scrollingPanel;
    [SerializeField]
    private Transform _buttonHolder;
   

    private OnTroopSelected _onTroopSelected;
    private OnTroopSelected _onEquipmentSelected;

    [SerializeField]
    private List<TroopGridButton> _troopList = new List<TroopGridButton>();

    private bool _interactable = true;
    #endregion

	//_offsetFromBackground is used during the assignment backgrounds as they are slightly smaller than the troopleft/right backgrounds.
    //The very same offset needs to be added to the panel clip range and draggable panel positions.
    private Vector2 _offsetFromBackground = Vector2.zero;
    public Vector2 OffsetFromBackground 
	{ 
		get { return _offsetFromBackground; } 
		set { _offsetFromBackground = value; } 
	}

    public Vector2 BackgroundSize { get; set; }
    public Vector2 DraggableSize { get; set; }

    #region DescriptionStrings
    private static readonly string IDLE_LOC_KEY = "commander_states_normal";
    private static readonly string OUTSIDE_LOC_KEY = "commander_states_outside_warning";
    private static readonly string INJURED_LOC_KEY = "commander_states_healing_warning";
    #endregion

    #region Prefab Instantiation

    public void SetGridInteractable(bool interactable)
    {
        this._interactable = interactable;
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Fired when a Troop has been tapped
    /// Looks up the slot in the grid and invokes the callbacks to the listeners subscribed.
    /// </summary>
    private void TroopSelected(GameObject go)
    {
        var tgb = go.GetComponent<TroopGridButton>();
        // IndexOf returns -1 if the button is not in the list; unlike EquipmentSelected, this
        // still invokes the listeners with slot -1.
        var slot = _troopList.IndexOf(tgb);
        if (this._onTroopSelected != null)
        {
            this._onTroopSelected(tgb.TroopId, slot);
        }
    }
    public delegate void OnTroopSelected(int troopID, int slot);
    public void UnSubscribeTroopSelected(OnTroopSelected callback)
    {
        this._onTroopSelected -= callback;
    }
    public void SubscribeTroopSelected(OnTroopSelected callback)
    {
        // Removing before adding keeps a callback from being registered twice when Subscribe is
        // called repeatedly.
        this._onTroopSelected -= callback;
        this._onTroopSelected += callback;
    }


    /// <summary>
    /// Fired when the equipment of a Troop has been tapped
    /// Looks up the slot in the grid and invokes the callbacks to the listeners subscribed.
    /// </summary>
    private void EquipmentSelected(GameObject go)
    {
        var tgb = go.GetComponent<TroopGridButton>();
        var slot = _troopList.IndexOf(tgb);
        if (this._onEquipmentSelected != null && slot > -1)
        {
            this._onEquipmentSelected(tgb.TroopId, slot);
        }
    }
    public void SubscribeEquipmentSelected(OnTroopSelected callback)
    {
        this._onEquipmentSelected -= callback;
        this._onEquipmentSelected += callback;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Loads the given troop slot onto the entry at the given index
    /// </summary>
    public void SetTroopData(IUnitSlot slot, int index)
    {
        // Indexing past the end of _troopList throws before this null check can help; callers must
        // pass an index below the list count.
        if (this._troopList[index] == null)
        {
            Debug.LogError("TroopGrid.cs ERROR: cant set TroopData with using SetTroopData(List<UnitSlot> slots)");
            return;
        }

        TroopStateView troopState = _troopList[index].GetComponent<TroopStateView>();
        troopState.SetTroopData(slot, this._interactable);
    }
    #endregion

    public void UpdateDescriptionLabel(CommanderState state)
    {
        switch (state)
        {
            case CommanderState.TRAVELLING:
            case CommanderState.GATHERING:
            case CommanderState.HOLDING:
            case CommanderState.ATTACKING:
            case CommanderState.RETURNING:
                this._descriptionLabel.text = L10NUtils.Localize(OUTSIDE_LOC_KEY);
                this._descriptionLabel.color = Color.red;
                this.SetGridInteractable(false);
	            break;
            case CommanderState.HEALING:
            case CommanderState.INJURED:
                this._descriptionLabel.text = L10NUtils.Localize(INJURED_LOC_KEY);
                this._descriptionLabel.color = Color.red;
                this.SetGridInteractable(false);
	            break;
            default:
                this._descriptionLabel.text = L10NUtils.Localize(IDLE_LOC_KEY);
                this._descriptionLabel.color = Color.white;
                this.SetGridInteractable(true);
	            break;
        }
    }

    public void SetTroopData(List<IUnitSlot> slots, List<int> unlockedLevels, CommanderState state)
    {
		bool needsReposition = false;
		// Buttons are only created on the first fill, so the UIGrid layout needs repositioning
		// only then.
		if(this._troopList.Count == 0)
		{
			needsReposition = true;
		}

        UpdateDescriptionLabel(state);

        // The grid always shows eight slots; unlockedLevels must hold at least eight entries when
        // slots has fewer than eight, or indexing it throws.
        for (int i = 0; i < 8; i++)
        {
            TroopGridButton troopButton = null;

            // Buttons are created lazily and reused on later calls; the list grows by one each
            // time i reaches its current count.
            if (i == this._troopList.Count) {

              troopButton = Utilities.InstantiatePrefab("TroopGridButton").GetComponent<TroopGridButton>();
              this._troopList.Add(troopButton);
              troopButton.transform.parent = this._buttonHolder;
              troopButton.transform.localPosition = Vector3.zero;
              troopButton.transform.localScale = new Vector3(1, 1, 1);
              // Removing before adding keeps the handler single even if the same button were wired
              // again.
              troopButton.onClick -= TroopSelected;
              troopButton.onClick += TroopSelected;
              troopButton.onEquipmentClick -= EquipmentSelected;
              troopButton.onEquipmentClick += EquipmentSelected;
            }
            else {
              troopButton = this._troopList[i];
            }

            if (i < slots.Count)
            {
                // sets the troop info
                IUnitSlot slot = slots[i];
                // Only slots with UnlockedAtCommanderLevel of -1 are refreshed; other existing
                // slots keep whatever the button showed before.
                if (slots[i].UnlockedAtCommanderLevel == -1)
                {
                    troopButton.SetTroopData(slot, slots[i].UnlockedAtCommanderLevel, this._interactable);
                }
            }
            else
            {
                // set the troop slot to locked
                troopButton.SetTroopData(null, unlockedLevels[i], this._interactable);
            }
        }

		if(needsReposition)
		{
			this._buttonHolder.GetComponent<UIGrid>().repositionNow = true;
		}
    }

    public void InitLayout()
    {
        // NGUI clip ranges are centre x, centre y, width, height; a 400 by 300 background gives
        // (200, -150, 400, 300), anchoring the clip at the top left.
        this._containerPanel.clipRange = new Vector4(BackgroundSize.x/2, -BackgroundSize.y/2, BackgroundSize.x, BackgroundSize.y);

        // The scrolling panel is slightly bigger than the background and gets located in the center,
        // so we have to shift it by the very same value that the backgrounds are shifted from their center (declared in troop_bottom.prefab). 
        Vector3 pos = this._scrollingPanel.transform.localPosition;
        // Call once: the offset is added to the current position, so each further call shifts the
        // panel again.
        pos.x += OffsetFromBackground.x;
        pos.y += OffsetFromBackground.y;
        this._scrollingPanel.transform.localPosition = pos;
        this._scrollingPanel.clipRange = new Vector4(DraggableSize.x/2, -DraggableSize.y/2, DraggableSize.x, DraggableSize.y);
    }
}
