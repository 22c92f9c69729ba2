/*
 * Connects the buy-gold screen to two item sources: the game's payment gateway, which supplies
 * PremiumItems, and the Unibiller store, which supplies PurchasableItems with localized prices.
 * Rows are built only once both sources have reported, by whichever callback arrives second, with
 * gateway items matched to store items by ExternalId and LocalId. A purchase goes from purchase id
 * to gateway PriceId, then to store LocalId, then to Unibiller.initiatePurchase. On completion the
 * receipt is Base64-encoded and sent to the gateway, whose validation reply marks the purchase
 * applied. A static flag shared by all instances records whether the biller is initialised, so
 * later screens refresh the item list instead of initialising again.
 */
#pragma warning disable 618

using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.Hud.Mediators
{
	/// <summary>
	/// Subscribes to Unibiller events and gateway callbacks on construction and removes them in
	/// OnDestroy.
	/// </summary>
	public class BuyGoldScreenMediator : BaseMediator
	{
		private BuyGoldScreen _ui;
		/// <summary>
		/// Store item list taken from Unibiller.AllPurchasableItems in onBillerReady; null until
		/// then. CorrectPrices and GetItemForPurchaseId both search it.
		/// </summary>
		private PurchasableItem[] _items;
		/// <summary>
		/// Static, so it outlives this mediator. It is set true on any non-critical biller-ready
		/// state and false on CRITICAL_ERROR, and it decides both the constructor's branch and
		/// whether a purchase may start.
		/// </summary>
		private static bool UniBillerWasInited = false;

		/// <summary>
		/// Set by RefreshStoreItems when the gateway list is non-null; rows are created only when
		/// this and _thirdPartyItemsReady are both true.
		/// </summary>
		private bool _belvevikItemsReady;
		/// <summary>
		/// Set in onBillerReady only when the store returned at least one item.
		/// </summary>
		private bool _thirdPartyItemsReady;
		string _mobileStoreLanguage=null;
		string _mobileStoreLocale=null;
		/// <summary>
		/// Upper-cased ISO currency of the first store item; passed with the receipt and with the
		/// sale log after validation.
		/// </summary>
		string _mobileStoreCurrency=null;
		/// <summary>
		/// Price of the item being bought, formatted at purchase start and read only after a
		/// non-duplicate validated receipt.
		/// </summary>
		string _decimalPrice = null;
		
		public BuyGoldScreenMediator (BuyGoldScreen ui) 
		{
			_belvevikItemsReady = false;
			_thirdPartyItemsReady = false;
			_ui = ui;
			// Registers the gateway callbacks before any store request, so RefreshStoreItems is
			// attached when the list arrives.
			RegisterEvents ();
			_ui.UserId = SettlementService.GetUserId ();

			//cleanup all delegates
			CleanUpDelegates ();

			// Handlers are attached before Initialise or RefreshPurchasableItems runs, so
			// onBillerReady is in place when the biller reports.
			Unibiller.onBillerReady += onBillerReady;
			Unibiller.onPurchaseRefunded += onRefunded;
			Unibiller.onTransactionsRestored += onTransactionsRestored;
			Unibiller.onPurchaseCancelled += onCancelled;
			Unibiller.onPurchaseFailed += onFailed;
			Unibiller.onPurchaseCompleteEvent += onPurchased;

			// An earlier mediator already saw the biller become ready, so only the item list is
			// refreshed; onBillerReady still fires and fills _items.
			if (UniBillerWasInited) 
			{
				Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:BuyGoldScreenMediator UniBillerWasInited");
				Unibiller.RefreshPurchasableItems ();
			} else 
			{
				Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:BuyGoldScreenMediator about to Initialise unibiller" );
				Unibiller.Initialise();
			}
		}
		
		/// <summary>
		/// Returns 0 until onBillerReady has loaded the store items.
		/// </summary>
		public int CountPurchasableItems()
		{
			if (_items != null) 
			{
				return _items.Length;
			} else 
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Detaches this instance's Unibiller handlers; removing a delegate that was never added
		/// leaves a C# event unchanged.
		/// </summary>
		private void CleanUpDelegates()
		{
			Unibiller.onBillerReady -= onBillerReady;
			Unibiller.onPurchaseRefunded -= onRefunded;
			Unibiller.onTransactionsRestored -= onTransactionsRestored;
			Unibiller.onPurchaseCancelled -= onCancelled;
			Unibiller.onPurchaseFailed -= onFailed;
			Unibiller.onPurchaseCompleteEvent -= onPurchased;
		}
		
		/// <summary>
		/// The reply reaches RefreshStoreItems through the callback registered in RegisterEvents.
		/// </summary>
		public void RequestStoreItems()
		{
			PaymentGatewayService.RequestStoreItems (_ui.StoreId, _ui.CurrencyCode);
		}
		
		public override void RegisterEvents () 
		{
			base.RegisterEvents ();
			PaymentGatewayService.RegisterStoreItemsUpdateCallback (RefreshStoreItems);
			PaymentGatewayService.RegisterReceiptSentCallback(ReceiptValidationReponded);
		}
		
		/// <summary>
		/// Biller handlers and gateway callbacks are removed before the base teardown; the gateway
		/// part is skipped when the service is null. A SyncEvent is dispatched as the screen
		/// closes.
		/// </summary>
		public override void OnDestroy() 
		{
			CleanUpDelegates ();
			if(PaymentGatewayService != null) 
			{
				PaymentGatewayService.UnregisterStoreItemsUpdateCallback (RefreshStoreItems);
				PaymentGatewayService.UnRegisterReceiptSentCallback (ReceiptValidationReponded);
				PaymentGatewayService.ClearHandlers ();
			}//if
			UnRegisterEvents (_ui);
			Dispatch(new SyncEvent());
			
			base.OnDestroy ();
		}
		
		public void UpdateModel() 
		{
			Dispatch( new SyncEvent() );
		}
		
		/// <summary>
		/// Each outcome sends a metric suffixed with the code; for example ok, not duplicate, code
		/// 200 gives "iap.receipt.validated.200". Only that case sets PurchaseApplied and logs the
		/// sale with the price and currency saved earlier.
		/// </summary>
		private void ReceiptValidationReponded(bool ok, bool duplicate, string message, int code)
		{
			Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:ReceiptValidationReponded");
			if (ok)
			{
				if (duplicate)
				{
					ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.receipt.duplicate."+code);
					Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:ReceiptValidationReponded was duplicate");
				}else
				{
					ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.receipt.validated."+code);
					Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:ReceiptValidationReponded was ok");
					_ui.PurchaseApplied = true;

					//Don't send adx until hard currency granted
					CrossComs.LogSaleAdx(_decimalPrice,_mobileStoreCurrency);
				}
			}else
			{
				ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.receipt.invalid."+code);
				Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:ReceiptValidationReponded was NOT ok");
			}
		}//private void receiptValidationReponded

		/// <summary>
		/// Returns one PremiumItem per gateway item, in the same order, each rebuilt with the
		/// store's localized price, title and description. Returns null when the gateway list or
		/// its Items is null.
		/// </summary>
		private List<PremiumItem> CorrectPrices(PremiumItems items)
		{
			if (items==null || items.Items == null)
				{
					return null;	
				}//if
			List<PremiumItem> result = new List<PremiumItem>();
			foreach (PremiumItem item in items.Items) 
			{
					string price = null;
					string title=null;
					string description = null;
					// The first store item whose LocalId equals the gateway ExternalId wins. With
					// no match, price, title and description stay null for that row.
					foreach (PurchasableItem i in _items) 
					{
						if (!string.IsNullOrEmpty (i.LocalId)) 
						{
							if (i.LocalId == item.ExternalId) 
							{
							// Falls back to the numeric price as text when the store gives no
							// localized string, e.g. 4.99 becomes "4.99" with no currency sign.
							if (!string.IsNullOrEmpty(i.localizedPriceString))
							{
								Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:CorrectPrices have localizedPriceString:" + i.localizedPriceString);
								price = i.localizedPriceString;
							}else
							{
								Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:CorrectPrices no localizedPriceString");
								price = i.priceInLocalCurrency.ToString();
							}
							title = i.localizedTitle;
							description = i.localizedDescription;
							break;
							}//if
						}//if
						
					}//foreach
					result.Add (new PremiumItem (item, price, title, description));
				
				}//foreach

			return result;
		}
		
		/// <summary>
		/// Only marks the gateway side ready when the biller has not reported yet; onBillerReady
		/// then builds the rows from GetCurrentStoreItems.
		/// </summary>
		private void RefreshStoreItems (PremiumItems items) 
		{
			if (items != null) {
				_belvevikItemsReady = true;
				Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:RefreshStoreItems belvevik items are ready");
				if(_belvevikItemsReady && _thirdPartyItemsReady)
				{
					Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:RefreshStoreItems thirdPartyItemsReady items are ready");
					_ui.HideWaitingText ();
					_ui.ItemsRetrieved = true;
					_ui.ShowProducts (true);
					_ui.CreateBuyGoldRows (CorrectPrices(items));
				}
			}else 
			{
				// A null list still creates rows, passing null, instead of waiting for the store
				// side.
				Logger.LogUi(LogLevel.ERROR, "BuyGoldScreenMediator:RefreshStoreItems items are null");
				_ui.CreateBuyGoldRows (null);
			}

		}
		
		/// <summary>
		/// Two-step lookup: purchaseId 3 finds the gateway item with PriceId 3, e.g. ExternalId
		/// "gold_small", then the store item with LocalId "gold_small". Returns null if either step
		/// finds nothing.
		/// </summary>
		private PurchasableItem GetItemForPurchaseId(int purchaseId)
		{
			List<PremiumItem> tt = PaymentGatewayService.GetCurrentStoreItems().Items;
			string externalId=null;
			foreach (PremiumItem item in tt) {
				if(item.PriceId == purchaseId)
				{
						externalId = item.ExternalId;
						Logger.LogUi(LogLevel.DEBUG, "ExternalId:" + externalId);
						break;
				}//if
			}//foreach
			if(externalId != null)
			{
				foreach (PurchasableItem i in _items) 
				{
					Logger.LogUi(LogLevel.DEBUG, "_items itemid:" + i.LocalId);
					if (!string.IsNullOrEmpty (i.LocalId)) 
					{
						if (i.LocalId == externalId) 
						{
								return i;
						}//if
						
					}//if
					
				}//foreach
			}//

			Logger.LogUi(LogLevel.ERROR, string.Format("GetItemForPurchaseId Could not match purchaseId:{0}",purchaseId));
			return null;
		}
		
		public void InitiatePurchase(int purchaseId)
		{
			InitiateIAPPurchase(GetItemForPurchaseId(purchaseId));
		}
		
		/// <summary>
		/// Clears PurchaseApplied so an earlier purchase's state does not carry over. A purchase
		/// starts only when the biller is initialised and the lookup found an item; otherwise the
		/// failure metric has an empty suffix for a null item and the screen closes after an alert.
		/// </summary>
		private void InitiateIAPPurchase(PurchasableItem item) 
		{
			_ui.PurchaseApplied = false;
			if (UniBillerWasInited && item != null) 
			{
				// "F2" gives two decimals in the current culture, e.g. 4.5 becomes "4.50".
				_decimalPrice = item.priceInLocalCurrency.ToString("F2");
				ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.started."+item.LocalId);
				Logger.LogUi(LogLevel.DEBUG, String.Format("starting purchase of ItemId: {0} , localizedPriceString:{1}",item.LocalId,item.localizedPriceString));
				Unibiller.initiatePurchase(item);
				_ui.SetWaitingText(L10NUtils.Localize("payment_initiating"));
			} else {
				ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.failed."+(item != null ? item.LocalId : string.Empty));
				Logger.LogUi(LogLevel.ERROR, "BuyGoldScreenMediator:InitiatePurchase failed to start purchase");
				_ui.CleanUpBeforeClose();
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("transaction_failed"), L10NUtils.Localize("transaction_canceled_reason"),_ui.CloseAfterErrorAlertCallback);
			}
		}
		
		/// <summary>
		/// A critical error closes the screen with an alert and clears both the readiness and the
		/// static init flag, so the next mediator calls Initialise again. Any other state marks the
		/// biller ready, loads the items and currency, and builds rows if the gateway list already
		/// arrived.
		/// </summary>
		private void onBillerReady (UnibillState state) 
		{
			Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady");
			if (state == UnibillState.CRITICAL_ERROR) 
			{
				List<UnibillError> errors=null;
				string errorConcat=string.Empty;
				// With no reported errors, errors stays null and the generic failure alert is
				// shown with an empty error list.
				if(Unibiller.Errors.Length > 0)
				{
					errors = new List<UnibillError>(Unibiller.Errors);
					errorConcat=string.Join(",", Unibiller.Errors.Select(x=>x.ToString()).ToArray());
					Logger.LogUi(LogLevel.ERROR, "BuyGoldScreenMediator:onBillerReady CRITICAL_ERROR: "+errorConcat);
				}
				
				_ui.CleanUpBeforeClose ();
				// Billing-unavailable is checked before products-retrieval failure, so it wins
				// when both are present.
				if( errors != null && errors.Contains(UnibillError.STOREKIT_BILLING_UNAVAILABLE) )
				{
					Logger.LogUi(LogLevel.ERROR, "BuyGoldScreenMediator:onBillerReady IAP disabled STOREKIT_BILLING_UNAVAILABLE");
					_ui.CleanUpBeforeClose ();
					Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize( "payment_service_error" ), L10NUtils.Localize( "payment_service_disabled" ),_ui.CloseAfterErrorAlertCallback);
				}else if( errors != null &&  errors.Contains( UnibillError.STOREKIT_FAILED_RETRIVE_PRODUCTS ) )
				{
					_ui.CleanUpBeforeClose ();
					Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize( "payment_service_error" ), L10NUtils.Localize( "payment_service_noproducts" ),_ui.CloseAfterErrorAlertCallback);
				}else
				{
					_ui.CleanUpBeforeClose ();

					Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize( "payment_service_error" ), string.Format( L10NUtils.Localize ("payment_service_failure") , string.Format ("Context:CriticalError {0}",errorConcat) ),_ui.CloseAfterErrorAlertCallback);
				}
				_thirdPartyItemsReady=false;
				UniBillerWasInited = false;
			}else
			{
				UniBillerWasInited = true;
				if (state == UnibillState.SUCCESS_WITH_ERRORS)
				{
					Logger.LogUi(LogLevel.ERROR, "BuyGoldScreenMediator:onBillerReady Number of Errors:"+Unibiller.Errors.Length);
					List<UnibillError> errors=null;
					string errorConcat=string.Empty;
					if(Unibiller.Errors.Length > 0)
					{
						errors = new List<UnibillError>(Unibiller.Errors);
						foreach (UnibillError e in errors) {
							Logger.LogUi(LogLevel.ERROR, "BuyGoldScreenMediator:onBillerReady ERRORS:"+e.ToString());
						}//foreach
						errorConcat=string.Join(",", Unibiller.Errors.Select(x=>x.ToString()).ToArray());
					}
					Logger.LogUi(LogLevel.ERROR, "BuyGoldScreenMediator:onBillerReady SUCCESS_WITH_ERRORS:"+errorConcat);
					// This alert has no close callback, so the screen stays open and loading
					// continues.
					if(Unibiller.Errors.Contains(UnibillError.STOREKIT_MISSING_RECEIPT))
					{
						Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize( "payment_service_error" ), L10NUtils.Localize("payment_missing_data"));
					}
				}
				Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady _thirdPartyItemsReady");
				if (_belvevikItemsReady) 
				{
					Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady _belvevikItemsReady");
				}//if
					
				
				// The first store item's currency and country code are taken for the whole store.
				_items = Unibiller.AllPurchasableItems;
				if (_items.Length > 0)
				{
					foreach (PurchasableItem i in _items) 
					{
						Logger.LogUi(LogLevel.DEBUG,"BuyGoldScreenMediator:onBillerReady LocalId: "+i.LocalId);	
					}//foreach
					_thirdPartyItemsReady=true;

					_mobileStoreCurrency = _items[0].isoCurrencySymbol;
					_mobileStoreLocale = _items[0].countryCode;
					if( !string.IsNullOrEmpty( _mobileStoreCurrency ) )
					{
						_mobileStoreCurrency = _mobileStoreCurrency.ToUpper();
						Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady _mobileStoreCurrency:" + _mobileStoreCurrency );
						_ui.SetupCurrencyCode(_mobileStoreCurrency);
					}//if

				}else
				{
					_thirdPartyItemsReady=false;
					_ui.CleanUpBeforeClose ();
					Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize( "payment_service_error" ), L10NUtils.Localize( "payment_service_noproducts" ),_ui.CloseAfterErrorAlertCallback);
				}//if

				
				
				// Mirrors RefreshStoreItems: if the gateway list came first, the rows are built
				// here from the gateway's current items.
				if (_belvevikItemsReady && _thirdPartyItemsReady) 
				{
					Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady both _belvevikItemsReady && _thirdPartyItemsReady");
					_ui.HideWaitingText ();
					_ui.ItemsRetrieved = true;
					_ui.ShowProducts (true);
					_ui.CreateBuyGoldRows (CorrectPrices(PaymentGatewayService.GetCurrentStoreItems()));
				}
			}//if
				
		}
		
		private void onRefunded (PurchasableItem item) 
		{
			Logger.LogUi(LogLevel.DEBUG, "Transaction Refunded: " + item.LocalId);
		}

		private void onTransactionsRestored (bool success) 
		{
			Logger.LogUi(LogLevel.DEBUG, "Transactions restored.");
			
		}
		  
		/// <summary>
		/// The receipt text is encoded as UTF-8 bytes, then Base64, and sent with device ids,
		/// account id, language, country and currency. The validation reply arrives later in
		/// ReceiptValidationReponded.
		/// </summary>
		private void onPurchased (PurchaseEvent purchaseEvent) 
		{
			PurchasableItem item = purchaseEvent.PurchasedItem;
			ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.completed."+item.LocalId);
			
			string receipt = purchaseEvent.Receipt;
			string mobileStore="apple";
			
			mobileStore="google_play";
			_ui.WaitForDigitToApplyGoldResponse();
			
			if (!string.IsNullOrEmpty (receipt)) 
			{
				string accountId = AccountsService.GetUserAccount().InstanceAccountId;
				_ui.SetWaitingText(L10NUtils.Localize("payment_fulfilling"));
				Logger.LogUi(LogLevel.DEBUG, "receipt:" + receipt);
				
				byte[] receiptBytes = System.Text.Encoding.UTF8.GetBytes(receipt);
				String encodedReceipt = System.Convert.ToBase64String(receiptBytes);
				Logger.LogUi(LogLevel.DEBUG, "encodedReceipt:" + encodedReceipt);
				
				// Language is lower-cased when present and passed on as null or empty otherwise.
				_mobileStoreLanguage = CrossComs.GetUserLanguageForPayment();
				if(!string.IsNullOrEmpty(_mobileStoreLanguage))
				{
					_mobileStoreLanguage = _mobileStoreLanguage.ToLower();
				}
				// The payment country from CrossComs is preferred; if empty, the store's country
				// code is used, both upper-cased, e.g. "us" becomes "US".
				string privetorLocale = CrossComs.GetUserCountryForPayment();
				if( string.IsNullOrEmpty( privetorLocale ) )
				{
					if (!string.IsNullOrEmpty( _mobileStoreLocale)) 
					{
						privetorLocale = _mobileStoreLocale.ToUpper();
					}
					
				}else
				{
					privetorLocale = privetorLocale.ToUpper();
				}
				Logger.LogUi(LogLevel.DEBUG, "privetorLocale:" + privetorLocale );

				// A missing currency is only logged; the receipt is still sent with it null or
				// empty.
				if (string.IsNullOrEmpty ( _mobileStoreCurrency)){
					Logger.LogUi(LogLevel.ERROR, "_mobileStoreCurrency is null or empty");
				}
					
				string buyerInfo = string.Format("Got a receipt. language:{0} locale:{1} currency:{2}",_mobileStoreLanguage,privetorLocale,_mobileStoreCurrency);
				Logger.LogUi(LogLevel.DEBUG, buyerInfo);

				String privetorUserDeviceId = CrossComs.GetPrivetorUserDeviceId();
				String privetorNAID = CrossComs.GetPrivetorNaid();
				Logger.LogUi(LogLevel.DEBUG, "mobileId:" + privetorUserDeviceId);
				Logger.LogUi(LogLevel.DEBUG, "privetorNAID:" + privetorNAID);

				ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.sending_receipt."+item.LocalId);
				PaymentGatewayService.SendPurchaseReceipt(mobileStore, encodedReceipt, privetorUserDeviceId, privetorNAID, accountId, buyerInfo,_mobileStoreLanguage,privetorLocale,_mobileStoreCurrency);
				
				Logger.LogUi(LogLevel.DEBUG, string.Format("{0} has now been purchased {1} times.", item.name, Unibiller.GetPurchaseCount(item)));
				
			} else 
			{
				// With no receipt nothing is sent, and the alert names the item's LocalId.
				ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.no_receipt."+item.LocalId);
				Logger.LogUi(LogLevel.DEBUG, "No receipt for item: " + item.LocalId);
				_ui.CleanUpBeforeClose ();
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("transaction_failed"), string.Format(L10NUtils.Localize("transaction_no_receipt"), item.LocalId), _ui.CloseAfterErrorAlertCallback);
				
				
			}//if else 
			
		}
		
	  
		/// <summary>
		/// Cancel and failure both close the screen through the alert callback; only the metric,
		/// title and message differ.
		/// </summary>
		private void onCancelled (PurchasableItem item) 
		{
			ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.canceled."+item.LocalId);
			Logger.LogUi(LogLevel.DEBUG, "Purchase cancelled: " + item.LocalId);
			
			_ui.CleanUpBeforeClose ();
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("transaction_canceled"), L10NUtils.Localize("transaction_canceled_reason"), _ui.CloseAfterErrorAlertCallback);
			
		}
		
		private void onFailed (PurchasableItem item)
		{
			ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.failed."+item.LocalId);
			Logger.LogUi(LogLevel.ERROR, "Purchase failed: " + item.LocalId);
			
			_ui.CleanUpBeforeClose ();
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("transaction_error"), string.Format(L10NUtils.Localize ("transaction_failure"),item.LocalId),_ui.CloseAfterErrorAlertCallback);
		}
	}
}
