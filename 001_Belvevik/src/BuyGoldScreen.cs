/*
 * Runs the gold purchase screen. Showing it creates a mediator, shows a spinner, starts a
 * 15-second product timeout and asks for store items once both the store id and the currency code
 * are known. The mediator sends rows back through CreateBuyGoldRows and purchase progress through
 * the Transaction methods and the two flag properties. Setting ItemsRetrieved or PurchaseApplied
 * to true stops the matching timeout coroutine; a timeout that fires first hides the products and
 * shows an error alert that closes the screen. Hiding or destroying the screen stops both
 * timeouts.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Hud.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Utility;

public class BuyGoldScreen : MediatedUi, IUIManaged 
{
	[SerializeField] private UILabel _waitingSpinnerText;
	[SerializeField] private GameObject _waitingSpinnerGroup;	
	[SerializeField] private DigitWidgetContainer _column;
	[SerializeField] private UILabel _errorText;
	[SerializeField] private UIImageButton _closeButton;
	[SerializeField] private TweenGroup _showHideGroup;
	[SerializeField] private UIAtlas _atlas;

	private IUIStateManager _stateManager;
	private List<PremiumItem> _premiumItems;
	private bool _keepcheckingIAPEnabledAndNetwork;
	private bool _itemsRetrieved;
	private bool _purchaseApplied;

	public string UserId;
	private string _storeId;
	private string _currencyCode;

	/// <summary>
	/// Setting true stops the product timeout; false only resets the flag. StopCoroutine by name
	/// works here because the timeout is started by name.
	/// </summary>
	public bool ItemsRetrieved
	{
		set 
		{ 
			_itemsRetrieved = value; 
			if(_itemsRetrieved)
			{
				StopCoroutine("ProblemGettingProductsEncountered");
			}
		}
		get
		{
			return _itemsRetrieved;
		}
	}

	public bool PurchaseApplied
	{
		set 
		{ 
			_purchaseApplied = value; 
			// Only true shows the confirmation alert, and dismissing it closes the screen, so
			// InitUI and ShowUI can reset the flag without an alert.
			if(_purchaseApplied)
			{
				StopCoroutine("ProblemDoingPurchaseEncountered");
				Utilities.ShowAlert( Alert.AlertType.confirmOnly,
				                    L10NUtils.Localize("payment_service_purchase_tile"),
				                    L10NUtils.Localize("payment_service_purchase_body"),
				                    CloseAfterErrorAlertCallback );
			}
		}
		get
		{
			return _purchaseApplied;
		}
	}


	public string StoreId
	{
		private set 
		{ 
			_storeId = value;
		}
		get
		{
			return _storeId;
		}
	}

	public string CurrencyCode
	{
		private set 
		{ 
			_currencyCode = value;
		}
		get
		{
			return _currencyCode;
		}
	}

	public void ShowProducts(bool show)
	{
		_column.gameObject.SetActive(show);
	}

	protected override void Awake()
	{
		base.Awake();

		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
	}

	protected void OnCloseClick(GameObject go)
	{
		// The model is refreshed through the mediator before the screen hides; CloseGoldStore does
		// the same step before Close.
		if(_mediator != null)
		{
			(_mediator as BuyGoldScreenMediator).UpdateModel();
		}
		Close();
	}

	public void TransactionCompleted(string emptyParm)
	{
		Logger.LogUi(LogLevel.DEBUG, "Transaction Completed");
		if(_mediator != null)
		{
			(_mediator as BuyGoldScreenMediator).UpdateModel ();
	    }
	}

	public void TransactionFailed(string reason)
	{
		Utilities.ShowAlert( Alert.AlertType.confirmOnly,
		                    L10NUtils.Localize("transaction_failed"),
		                    reason );
		if(_mediator != null)
		{
			(_mediator as BuyGoldScreenMediator).UpdateModel();
		}
	}

	public void TransactionCanceled(string emptyParm)
	{  
		Utilities.ShowAlert( Alert.AlertType.confirmOnly,
		                    L10NUtils.Localize("transaction_canceled"),
		                    L10NUtils.Localize("transaction_canceled_reason") );
		if(_mediator != null)
		{
			(_mediator as BuyGoldScreenMediator).UpdateModel();
		}
	}

	public void TransactionStarted(string emptyParm)
	{
		Logger.LogUi(LogLevel.DEBUG, "Transaction started");
	}

	public void CloseGoldStore()
	{
		if(_mediator != null)
		{
			(_mediator as BuyGoldScreenMediator).UpdateModel();
		}
		Close();
	}

	public void Close()
	{
		_stateManager.HideUI(this.gameObject);
	}	

	IEnumerator ProblemDoingPurchaseEncountered() 
	{
		// Started by WaitForDigitToApplyGoldResponse; after 25 seconds without PurchaseApplied it
		// hides the products and raises an alert that closes the screen on dismissal.
		yield return new WaitForSeconds(25.0f); //time out. Presumably there is a serious problem to investigate.
		if (!PurchaseApplied)
		{
			HideWaitingText();
			ShowProducts(false);

			Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen:ProblemDoingPurchaseEncountered");

			Utilities.ShowAlert( Alert.AlertType.confirmOnly,
			                    L10NUtils.Localize("payment_service_error"),					    
			                    string.Format(L10NUtils.Localize("payment_service_failure"), 
                                "Context:ProblemDoingPurchaseEncountered Timeout"),
			                    CloseAfterErrorAlertCallback );
		}

		yield return null;
	}

	public void CleanUpBeforeClose()
	{
		// Shared by HideUI and OnDestroy: hides the spinner and products and stops both named
		// timeouts.
		HideWaitingText();
		ShowProducts(false);

		this.StopCoroutine("ProblemGettingProductsEncountered");
		this.StopCoroutine("ProblemDoingPurchaseEncountered");
		this._keepcheckingIAPEnabledAndNetwork = false;
	}
	
	IEnumerator 	CheckNetwork() 
	{
		// Yields one frame and ends.
		yield return null;
	}
	
	IEnumerator 	ProblemGettingProductsEncountered() 
	{
		// Started by ShowUI; if ItemsRetrieved is still false after 15 seconds, the same error
		// path as the purchase timeout runs.
		yield return new WaitForSeconds(15.0f); //time out. Presumably there is a serious problem to investigate.
		if (!ItemsRetrieved)
		{
			HideWaitingText();
			ShowProducts(false);

			Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen:ProblemGettingProductsEncountered");

			Utilities.ShowAlert( Alert.AlertType.confirmOnly,
			                    L10NUtils.Localize("payment_service_error"),					    
			                    string.Format(L10NUtils.Localize("payment_service_failure"), 
                                "Context:ProblemGettingProductsEncountered Timeout"),
			                    CloseAfterErrorAlertCallback );
		}

		yield return null;		
	}
	
	public void     CloseAfterErrorAlertCallback( Alert.Action action ) 
	{
		Close();
	}

	//PUBLIC METHODS
	public void InitUI(params object[] args)
	{
		// Resets both flags to false, which shows no alert, and shows the spinner; unlike ShowUI
		// it starts no timeout.
		ItemsRetrieved = false;
		PurchaseApplied = false;
		ShowProducts(false);

		SetWaitingText( L10NUtils.Localize("payment_getting_products") );

		AddMediatorIfNeeded();
	}

	private void InitatePurchase(int purchaseId, UINetworkImageButton button)
	{
		// Used as each row's buy callback; the row's button is marked idle right after the request
		// is forwarded.
		Logger.LogUi(LogLevel.DEBUG, "init_checkout this.UserId:" + UserId + "purchaseId:" + purchaseId);

		if(_mediator != null)
		{
			(_mediator as BuyGoldScreenMediator).InitiatePurchase(purchaseId);
		}
		button.OnNetworkActivityComplete();
    }

	public void WaitForDigitToApplyGoldResponse()
	{
		// The flag is cleared before the 25-second timer starts, so an earlier true value cannot
		// make the timeout skip this purchase.
		PurchaseApplied = false;
		StartCoroutine("ProblemDoingPurchaseEncountered");
	}
	
	public void SetupCurrencyCode(string currency)
	{
		CurrencyCode = currency;
		Setup();
	}
	
	public void SetupStore(string store)
	{
		StoreId = store;
		Setup();
	}

	void Setup()
	{
		// Acts only once both values are set, in either order. ShowUI sets the store to
		// "google_play", and setup logs as not ready until SetupCurrencyCode arrives, for example
		// with "USD"; that call then requests the store items.
		if(!string.IsNullOrEmpty(CurrencyCode) && !string.IsNullOrEmpty(StoreId))
		{
			// One store id goes to an external page call with the user id instead of the mediator.
			if(StoreId.Equals("privetor"))
			{
				Application.ExternalCall("init_checkout", UserId, null);
			}
			else if(_mediator != null)
			{
				Logger.LogUi(LogLevel.DEBUG, "RequestStoreItems() called");
				(_mediator as BuyGoldScreenMediator).RequestStoreItems();
			}
			else
			{
				Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen:Setup _mediator is null");
			}
		}
		else
		{
			Logger.LogUi(LogLevel.DEBUG, "Setup() not ready yet. CurrencyCode:" + CurrencyCode + " StoreId:" + StoreId);
		}
	}

	// UINetworkify methods
	public void SetWaitingText(string text)
	{
		_waitingSpinnerText.text        = text;
		_waitingSpinnerGroup.SetActive(true);
	}
	
	public void HideWaitingText()
	{
		// Unlike SetWaitingText, this tolerates a missing spinner group, since it also runs from
		// cleanup and OnDestroy.
		if ( _waitingSpinnerGroup != null)
		{
			_waitingSpinnerGroup.SetActive(false);
		}
	}

	public void CreateBuyGoldRows(List<PremiumItem> items)
	{
		// Rebuilds the column on each call: a 1-pixel divider first, then each item's row followed
		// by a 2-pixel divider. Three items give 7 widgets, and a null list gives the leading
		// divider only.
		_column.ClearWidgets(true);

		_premiumItems = items;

		var widgetsList = new List<GameObject>();

		var divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		divider.SpriteAtlas = _atlas;
		divider.SizePixelSize(458, 1, false, 500, Divider.FivePointPivot.Left);
		divider.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -2);
		widgetsList.Add(divider.gameObject);

        if (items != null)
        {
            foreach (PremiumItem i in _premiumItems)
            {
                var buyGoldRow = Utilities.InstantiatePrefab("BuyGoldRow").GetComponent<BuyGoldRow>();
                buyGoldRow.SetupRow(i, InitatePurchase);

                buyGoldRow.name = i.VirtualName;
                widgetsList.Add(buyGoldRow.gameObject);

                divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
                divider.SpriteAtlas = _atlas;
                divider.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -4);
                divider.SizePixelSize(458, 2, false, 500, Divider.FivePointPivot.Left);
                widgetsList.Add(divider.gameObject);
            }
        }
		_column.AddWidgetsInOrder(widgetsList, true);
	}


	private void AddMediatorIfNeeded()
	{
		if(_mediator == null)
		{
			Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreen:AddMediatorIfNeeded Creating mediator");
			_mediator = new BuyGoldScreenMediator( this );
			// The one-second update interval is set only when the mediator is created.
			UpdateInterval = 1.0f; // Update once a second
		}
        else
        {
            Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreen:AddMediatorIfNeeded Already have mediator");
        }
	}

 	
   	//--------------------------------------------------------------------------
	//	PUBLIC METHODS
	//--------------------------------------------------------------------------
    public void ShowUI(OnAnimationCompleted callback)
	{
		Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreen:ShowUI called");
		ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.screen.opened");
		ShowProducts(false);
		
		if (Application.isWebPlayer)
		{
			ClientSingleton.Instance.ScreenManager.ChangeFullscreen( false );
		}
		
		// The scale starts at the TweenScale from value so the show tween begins there.
		this.gameObject.transform.localScale = this.GetComponent<TweenScale>().from;
		
        // The callback is rebound to the tween group's delegate type with the same target and
        // method; the two signatures must match or CreateDelegate throws.
        _showHideGroup.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
        _showHideGroup.Play(true);
		
		if(!this.gameObject.activeSelf)
		{
			Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen must be active");
		}

		ItemsRetrieved = false;
		PurchaseApplied = false;
		SetWaitingText( Belvevik.Shared.Utility.Locale.L10NUtils.Localize("payment_getting_products") );
		AddMediatorIfNeeded();
        // Timeout and network checks start only when a mediator is present; the store id set last
        // may still wait for the currency code.
        if(_mediator != null)
		{
			StartCoroutine("ProblemGettingProductsEncountered");
			_keepcheckingIAPEnabledAndNetwork = true;
			StartCoroutine("CheckNetwork");
		}

		SetupStore("google_play");
    }
    
    public void     HideUI(OnAnimationCompleted callback)
    {
		ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.screen.closed");
		// Timeouts are stopped before the hide tween plays and the mediator is removed, so a late
		// timeout cannot raise an alert on a hidden screen.
		CleanUpBeforeClose();
        _showHideGroup.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
        _showHideGroup.Play(false);
        RemoveMediator();
    }
	
	protected override void OnDestroy()
	{
		CleanUpBeforeClose();
		base.OnDestroy();
	}
	//--------------------------------------------------------------------------

}
