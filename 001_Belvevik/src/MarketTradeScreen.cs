/*
 * Market screen with two modes chosen by _screenSelectionButtons: trading a stepped quantity of a
 * resource for silver, and buying fills of the selected resource type with gold. A
 * MarketTradeScreenMediator, created in Awake or InitUI, is asked for refreshes and purchases. The
 * public Update, SetTrade and Underway/Complete methods rebuild or update the widgets from the
 * data passed in. Rows and dividers are built lazily on the first update after ResetUI, which runs
 * whenever the screen is shown or the mode changes. The selected resource type drives the detail
 * texture, the fill offers listed and the capacity message.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Hud.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Lumberjack;

public class MarketTradeScreen : MediatedUi, IUIManaged
{
	public delegate void SimpleEvent();
	/// <summary>
	/// Index 0 shows the trade-for-silver group and index 1 the buy-fill group; InitUI checks the
	/// button at index args[0].
	/// </summary>
	[SerializeField] private List<RadioButton> _screenSelectionButtons; //order matters
	
	[SerializeField] private GameObject _tradeResourcesGroup;
	[SerializeField] private UIImageButton _minusButton;
	[SerializeField] private UIImageButton _plusButton;
	[SerializeField] DigitWidgetContainer _tradeColumnLeft = null;
	[SerializeField] private UILabel _tradeQtyLabel;
	[SerializeField] private UILabel _tradeCapLabel;
	
	[SerializeField] private GameObject _buyResourcesGroup;
	/// <summary>
	/// Matched by position with _orderResourceTypes and _resourceTabBGs, so the button at index 2
	/// selects STONE and lights the third background.
	/// </summary>
	[SerializeField] private List<RadioButton> _resourceTypeButtons; // order matters
	[SerializeField] private List<GameObject> _resourceTabBGs; // order matters
	[SerializeField] DigitWidgetContainer _column = null;
	
	[SerializeField] private UIImageButton _closeButton;
	[SerializeField] private TweenGroup _showHideGroup;
	[SerializeField] private ResourceTypes _selectedResourceType;
	[SerializeField] private UILabel _capacityLabel;
	[SerializeField] private UITexture _resourceTexture;
	[SerializeField] private UIAtlas _hudAtlas;

	public SimpleEvent OnResourceTypeChange;
	
	private List<ResourceTypes> _orderResourceTypes = new List<ResourceTypes>
	{
		ResourceTypes.SILVER,
		ResourceTypes.TIMBER,
		ResourceTypes.STONE,
		ResourceTypes.ORE,
		ResourceTypes.FOOD
	};
    private IUIStateManager _stateManager;
	
	/// <summary>
	/// Trade amounts stepped through by the plus and minus buttons; assigned only by
	/// SetTradeQuantities, and Awake reads index 0, so it must hold at least one value by then.
	/// </summary>
	private int[] _tradeQuantities;
	private int _tradeQuantityIndex;
	/// <summary>
	/// Keeps the resource across the optional warning alert, whose callback only receives the
	/// chosen action.
	/// </summary>
	private ResourceTypes _attemptResource;
	
	private List<GameObject> _getSilverColItems = new List<GameObject>();

	private Dictionary<ResourceTypes, TradeResourcesRow> _tradeResourcesRows = new Dictionary<ResourceTypes, TradeResourcesRow>();

	//fill resource column
	private bool _fillResourcesRowsCreated;
	private readonly int MaxFillResourceRows = 4;
	/// <summary>
	/// Filled by UpdateFillResourcesUI; slots beyond the offers shown are deactivated rather than
	/// destroyed.
	/// </summary>
	private FillResourcesRow[] _fillResourcesRows = new FillResourcesRow[4];

	public int TradeQty {get; private set;}
	
	public void BuySilverUnderway()
	{
		foreach(TradeResourcesRow row in _tradeResourcesRows.Values)
		{
			row.BuyUnderway();
		}
	}
	
	public void BuySilverComplete()
	{
		foreach(TradeResourcesRow row in _tradeResourcesRows.Values)
		{
			row.BuyCompleted();
		}
	}
	
	public void FillResourcesUnderway()
	{
		foreach (RadioButton btn in _resourceTypeButtons)
		{
			if (btn != null)
			{
				btn.collider.enabled = false;
			}
		}
		foreach (FillResourcesRow fill in _fillResourcesRows)
		{
			fill.BuyUnderway();
		}
	}
	
	public void FillResourcesComplete()
	{
		foreach (RadioButton btn in _resourceTypeButtons)
		{
			if (btn != null)
			{
				btn.collider.enabled = true;
			}
		}
		foreach (FillResourcesRow fill in _fillResourcesRows)
		{
			fill.BuyCompleted();
		}
	}
	
	public ResourceTypes ResourceTypeSelected
	{
		get { return _selectedResourceType; }
		private set
		{
			// Loads the lowercased type's texture, e.g. marketplace/market_resource_ore for ORE,
			// before notifying OnResourceTypeChange listeners.
			_selectedResourceType = value;
			//load the detail texture
			string resourceTexturePath = "marketplace/market_resource_" + _selectedResourceType.ToString().ToLower();
			_resourceTexture.mainTexture = ClientSingleton.Instance.AssetBundleManager.LoadAsset(resourceTexturePath, typeof(Texture2D)) as Texture2D;
			if(OnResourceTypeChange != null)
			{
				OnResourceTypeChange();
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		_stateManager = ClientSingleton.Instance.UIStateManager;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
		
		// The mediator exists before the first refresh; InitUI recreates it only when _mediator is
		// null.
		ResetMediator();
		
		_tradeQuantityIndex = 0;
		TradeQty = _tradeQuantities[_tradeQuantityIndex];
		_tradeQtyLabel.text = L10NUtils.LocalizeNumber(TradeQty);
		
		_minusButton.gameObject.GetComponent<UIEventListener>().onClick += MinusClicked;
		_plusButton.gameObject.GetComponent<UIEventListener>().onClick += PlusClicked;
		// Index 0 is the first step, so there is nothing to step down to; plus is left enabled.
		_minusButton.enabled = false;
		foreach (RadioButton btn in _screenSelectionButtons)
		{
			if(btn != null)
			{
				btn.onStateChange += ScreenModeChange;
			}
		}
		
		foreach (RadioButton btn in _resourceTypeButtons)
		{
			if (btn != null)
			{
				// Removing first keeps one subscription per button.
				btn.onStateChange -= ResourceTypeChange;
				btn.onStateChange += ResourceTypeChange;
			}
		}
	}
	
	protected void MinusClicked(GameObject button)
	{
		// With quantities {100, 500, 1000} at index 1, minus moves to 100 and disables itself, and
		// plus is re-enabled since 0 < 2; RefreshTradeUI runs even when the index did not move.
		if (_tradeQuantityIndex > 0)
		{
			_tradeQuantityIndex--;
			TradeQty = _tradeQuantities[_tradeQuantityIndex];
			_tradeQtyLabel.text = L10NUtils.LocalizeNumber(TradeQty);
		}
		
		if (_tradeQuantityIndex == 0)
		{
			_minusButton.enabled = false;
		}
		
		if (_tradeQuantityIndex < _tradeQuantities.Length - 1)
		{
			_plusButton.enabled = true;
		}
		
		(_mediator as MarketTradeScreenMediator).RefreshTradeUI();
	}
	
	protected void PlusClicked(GameObject button)
	{
		if (_tradeQuantityIndex < _tradeQuantities.Length - 1)
		{
			_tradeQuantityIndex++;
			TradeQty = _tradeQuantities[_tradeQuantityIndex];
			_tradeQtyLabel.text = L10NUtils.LocalizeNumber(TradeQty);
		}
		
		// From index 1 of three, plus moves to index 2 (1000) and disables itself, and minus is
		// enabled since 2 > 0.
		if (_tradeQuantityIndex >= _tradeQuantities.Length - 1)
		{
			_plusButton.enabled = false;
		}
		
		if (_tradeQuantityIndex > 0)
		{
			_minusButton.enabled = true;
		}
		
		(_mediator as MarketTradeScreenMediator).RefreshTradeUI();
	}
	
	protected void OnCloseClick(GameObject go)
	{
		Close();
	}
	
	public void Close(){
        _stateManager.HideUI(gameObject);
	}

	#region IUIManaged

	public void InitUI(params object[] args)
	{
		// args[0] must be an int that indexes _screenSelectionButtons.
		if (args.Length < 1)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("InitUI for MarketTradeScreen requires all the args describing the target Kingdom to open"));
			return;
		}

		if (_mediator == null)
		{
			ResetMediator();
		}


		int modeIndex = (int)args[0];

		_screenSelectionButtons[modeIndex].isChecked = true;
	}

	private void ScreenModeChange(bool active, RadioButton button)
	{
		if (active)
		{
			// Every mode switch clears both columns so the next refresh rebuilds rows; an index
			// other than 0 or 1 leaves both groups as they were.
			ResetUI();
			if (_screenSelectionButtons.IndexOf(button) == 0)
			{
				_tradeResourcesGroup.SetActive(true);
				_buyResourcesGroup.SetActive(false);
			}
			else if (_screenSelectionButtons.IndexOf(button) == 1)
			{
				_tradeResourcesGroup.SetActive(false);
				_buyResourcesGroup.SetActive(true);
			}
			
			(_mediator as MarketTradeScreenMediator).ManualRefresh();
		}
	}
	
	private void ResourceTypeChange(bool active, RadioButton button)
	{
		if (active)
		{
			// The button's list position picks both the resource type and the background, so the
			// three lists must keep the same order and length.
			ResourceTypeSelected = _orderResourceTypes[_resourceTypeButtons.IndexOf(button)];
			_resourceTabBGs[_resourceTypeButtons.IndexOf(button)].SetActive(true);
			if (_mediator != null)
			{
				(_mediator as MarketTradeScreenMediator).RefreshTradeUI();
				(_mediator as MarketTradeScreenMediator).ManualRefresh();
			}
		}
		else
		{
			_resourceTabBGs[_resourceTypeButtons.IndexOf(button)].SetActive(false);
		}
	}
	
	private void InitatePurchase(int purchaseId, PremiumButton button)
	{
		// Resource tabs and fill rows are locked before the purchase request is sent;
		// FillResourcesComplete re-enables them.
		FillResourcesUnderway();
		Logger.LogUi(LogLevel.WARN, "Buying Resources Fill Item:" + purchaseId);
		(_mediator as MarketTradeScreenMediator).FillResources(purchaseId, ResourceTypeSelected);
	}
	
	private void AttemptInitateTradeResourceForSilver(ResourceTypes forResource, int silverQty, int resQty, UINetworkImageButton button)
	{
		_attemptResource = forResource;
		
		// Only silverQty is checked, against current silver and the silver cap; resQty and button
		// are not used.
		if (ShouldWarn(ResourceTypes.SILVER, silverQty))
		{
			Utilities.ShowAlert(Alert.AlertType.continueOrCancel,
			                      	  				L10NUtils.Localize("market_warning_title"),
							                      	L10NUtils.Localize("market_warning"),
			                                      	ConfirmTradeResourceForSilver);
		}
		else 
		{
			ConfirmTradeResourceForSilver(Alert.Action.confirmed);
		}
	}
	
	private void ConfirmTradeResourceForSilver(Alert.Action action)
	{
		// Rows are marked underway before the action is checked, so a cancelled alert still passes
		// through BuySilverComplete to restore them.
		BuySilverUnderway();
		if (action == Alert.Action.confirmed)
		{
			(_mediator as MarketTradeScreenMediator).BuySilver(_attemptResource, TradeQty);
		}
		else 
		{
			BuySilverComplete();
		}
	}
	
	private void InitateTradeSilverForResources(ResourceTypes forResource)
	{
		Logger.LogUi(LogLevel.WARN, "Sell Silver For: " + forResource.ToString());
		(_mediator as MarketTradeScreenMediator).SellSilver(forResource, TradeQty);		
	}
	
	private bool ShouldWarn(ResourceTypes type, int amount)
	{
		// True only when current amount plus amount exceeds that type's cap; e.g. 900 silver, cap
		// 1000, amount 150 gives 1050 > 1000, so warn. Types not listed return false.
		bool warn = false;
		
		switch (type)
		{
			case ResourceTypes.FOOD:
				if (SettlementService.GetCurrentResources().Food + amount > SettlementService.GetCurrentResources().ResourceCaps.Food)
				{
					warn = true;
				}
				break;
			case ResourceTypes.ORE:
				if (SettlementService.GetCurrentResources().Ore + amount > SettlementService.GetCurrentResources().ResourceCaps.Ore)
				{
					warn = true;
				}
				break;
			case ResourceTypes.STONE:
				if (SettlementService.GetCurrentResources().Stone + amount > SettlementService.GetCurrentResources().ResourceCaps.Stone)
				{
					warn = true;
				}
				break;
			case ResourceTypes.TIMBER:
				if (SettlementService.GetCurrentResources().Timber + amount > SettlementService.GetCurrentResources().ResourceCaps.Timber)
				{
					warn = true;
				}
				break;
			case ResourceTypes.SILVER:
				if (SettlementService.GetCurrentResources().Silver + amount > SettlementService.GetCurrentResources().ResourceCaps.Silver)
				{
					warn = true;
				}
				break;
		}
		
		return warn;
	}

	public void UpdateGetSilverUI(List<MarketResource> tradeResources, ResourceQuery query)
	{
		// Rows are built only while _getSilverColItems is empty, that is, on the first call after
		// ResetUI; later calls only set up the existing rows again.
		if(_getSilverColItems != null && _getSilverColItems.Count == 0)
		{			_tradeResourcesRows.Clear();

			foreach(MarketResource rowResource in tradeResources)
			{
				TradeResourcesRow tradeRow = Utilities.InstantiatePrefab("TradeBackResourcesRow").GetComponent<TradeResourcesRow>();
				_getSilverColItems.Add(tradeRow.gameObject);
				// Dictionary.Add throws if tradeResources repeats a resource type.
				_tradeResourcesRows.Add(rowResource.ResourceType, tradeRow);
				Divider divider = (Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>());
				divider.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -4);
				divider.SizePixelSize(330, 2, false, 500);
	      		_getSilverColItems.Add(divider.gameObject);
      			
			}
			
			_tradeColumnLeft.AddWidgetsInOrder(_getSilverColItems);
		}
		
		int index = 0;
		foreach (MarketResource rowResource in tradeResources)
		{
			// Every type in tradeResources must already have a row from the build step, or this
			// lookup throws KeyNotFoundException.
			TradeResourcesRow row = _tradeResourcesRows[rowResource.ResourceType];
			
			// SILVER and any type not tested below stay false.
			bool hasEnoughResources = false;
			
			if(rowResource.ResourceType == ResourceTypes.TIMBER)
			{
				hasEnoughResources = query.HasTimber;
			}
			else if(rowResource.ResourceType == ResourceTypes.STONE)
			{
				hasEnoughResources = query.HasStone;
			}
			else if(rowResource.ResourceType == ResourceTypes.ORE)
			{
				hasEnoughResources = query.HasOre;
			}
			else if(rowResource.ResourceType == ResourceTypes.FOOD)
			{
				hasEnoughResources = query.HasFood;
			}
            
            // index is the position in tradeResources, and the row is set up with the current
            // TradeQty.
            row.SetupRow(index, rowResource.ResourceType, rowResource.ToSilver, TradeQty, AttemptInitateTradeResourceForSilver, true, hasEnoughResources);
			index++;
		}
	}
	
	public void SetTradeCap(int cap, int count)
	{
		_tradeCapLabel.text = string.Format(L10NUtils.Localize("market_screen_cap_label"), L10NUtils.LocalizeNumber(count), L10NUtils.LocalizeNumber(cap));
	}
	
	public void UpdateFillResourcesUI(List<ResourcePurchaseItem> items)
	{
		// Four rows, each followed by a divider, are built once after each ResetUI and reused
		// across resource type changes.
		if(!_fillResourcesRowsCreated)
		{
			List<GameObject> columnItems = new List<GameObject>();
			for (int i = 0; i < MaxFillResourceRows; i++)
			{
				FillResourcesRow row = Utilities.InstantiatePrefab("FillResourcesRow").GetComponent<FillResourcesRow>();
				_fillResourcesRows[i] = row;
				columnItems.Add(row.gameObject);
				Divider divider = (Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>());
				divider.SpriteAtlas = _hudAtlas;
				divider.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -4);
				divider.SizePixelSize(330, 2, false, 500);
	      		columnItems.Add(divider.gameObject);
			}
			
			_column.AddWidgetsInOrder(columnItems);
			_fillResourcesRowsCreated = true;
		}
		
		int actualItemPosition = 0;
		int lastCost = -1;
		if(items != null)
		{
			// Offers are scanned from the end; one is shown only if it gives resources, costs
			// gold, and is cheaper than the last one shown. Costs [10, 25, 25, 60] by index show
			// 60, then 25 at index 2, skip 25 at index 1, then show 10: three rows.
			for(int i = items.Count - 1; i >= 0 && actualItemPosition < MaxFillResourceRows; i--)
			{
				ResourcePurchaseItem item = items[i];
				if(item.NumResources > 0 && item.GoldCost > 0)
				{
					if (lastCost == -1 || item.GoldCost < lastCost)
					{
						// The loop stops once MaxFillResourceRows offers are shown, so this index
						// stays within the array.
						FillResourcesRow row = _fillResourcesRows[actualItemPosition];
						lastCost = item.GoldCost;
						
		
						if (row != null)
						{
							//row is off
							if(!row.gameObject.activeSelf)
							{
								row.gameObject.SetActive(true);
							}
							// i is the offer's index in items, which InitatePurchase passes to the
							// mediator as purchaseId.
							row.SetupRow(i, ResourceTypeSelected, item, InitatePurchase);
						}
						actualItemPosition++;
					}
				}
			}
		}
		
		for(int i = actualItemPosition; i < MaxFillResourceRows; i++)
		{
			FillResourcesRow row = _fillResourcesRows[i];
			//get the offset row and turn it off
			if(row != null && row.gameObject.activeSelf)
			{
				row.gameObject.SetActive(false);
			}
		}
		
		// When no offer is shown, the capacity label appears with the per-type key, e.g.
		// fill_resources_cap_food.
		_capacityLabel.gameObject.SetActive(actualItemPosition == 0);
		if (actualItemPosition == 0)
		{
			_capacityLabel.text = L10NUtils.Localize("fill_resources_cap_" + ResourceTypeSelected.ToString().ToLower());
		}
	}
	
	public void SetTradeQuantities(int[] tradeQuantities)
	{
		_tradeQuantities = tradeQuantities;
	}
	
	private void ResetMediator()
	{
		_mediator = new MarketTradeScreenMediator(this);
		// Each new mediator resets UpdateInterval to 30.
		UpdateInterval = 30f;
	}
	
	private void ResetUI()
	{
        // A fresh empty list makes the next UpdateGetSilverUI call rebuild the trade rows.
        _getSilverColItems = new List<GameObject>();

		// trade silver
		_tradeColumnLeft.ClearWidgets(true);
		// fill resources
		_fillResourcesRowsCreated = false;
		_column.ClearWidgets(true);
	}

	public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
	{
		ResetUI();
		(_mediator as MarketTradeScreenMediator).ManualRefresh();
		// The state manager's callback is rebound as a TweenGroup delegate with the same target
		// and method, so it runs when the show tweens finish; CreateDelegate throws if the two
		// signatures differ.
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play();
	}

	public void HideUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
	{
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(false);
		// The mediator is removed as the hide tweens start, not when they finish.
		RemoveMediator();
	}
	#endregion
}
