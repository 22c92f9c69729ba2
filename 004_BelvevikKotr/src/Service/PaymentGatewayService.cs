/*
 * Connects the game to a payments server for store items, purchase receipts and total spend. Each
 * request goes out as an event on this service's own EventBus, whose commands are bound to the
 * server address. Each response comes back as an event on the shared KotrContext, where a private
 * handler unpacks it and passes the result to the registered callbacks. Callbacks are multicast
 * delegates; registering the same one twice still calls it only once per response.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Service {

	public class PaymentGatewayService : BaseService, IModelService, IPaymentGatewayService {

		private PremiumItems StoreItems { get; set; }
		private OnStoreItemsChanged _onItemsChanged;
		private OnReceiptSent _onReceiptSent;
		private OnTotalSpendReceived _onTotalSpendReceived;

		public EventBus EventBus { get; set; }

		public PaymentGatewayService(KotrContext context) : base(context) {
			// The callbacks are cleared before OverrideUrl wires up the bus and the response
			// handlers.
			ClearHandlers();
			OverrideUrl(context.PaymentsServerAddress);
		}

		public override void Update(KotrModel model) {
			//Empty
		}

		/// <summary>
		/// Replaces the EventBus, so commands mapped on the old bus are no longer reachable through
		/// EventBus. Each handler is unmapped before it is mapped, so calling this again does not
		/// register a handler twice.
		/// </summary>
		public void OverrideUrl(string url) {
			EventBus = new EventBus();
			KotrContext.Instance.UnmapHandler(EventTypes.GET_STORE_ITEMS_RESPONSE, SetCurrentStoreItems);
			KotrContext.Instance.UnmapHandler(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE, SentPurchaseReceipt);
			KotrContext.Instance.UnmapHandler(EventTypes.GET_TOTAL_SPEND_RESPONSE, GotTotalSpend);
			KotrContext.Instance.MapHandler(EventTypes.GET_STORE_ITEMS_RESPONSE, SetCurrentStoreItems);
			KotrContext.Instance.MapHandler(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE, SentPurchaseReceipt);
			KotrContext.Instance.MapHandler(EventTypes.GET_TOTAL_SPEND_RESPONSE, GotTotalSpend);
			// Each request command gets its own net context carrying the given url, the shared
			// RequestMaker and the client version.
			EventBus.MapCommand(EventTypes.GET_STORE_ITEMS_REQUEST, new StoreItemsCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
			EventBus.MapCommand(EventTypes.SEND_PURCHASE_RECEIPT_REQUEST, new SendPurchaseReceiptCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
			EventBus.MapCommand(EventTypes.GET_TOTAL_SPEND_REQUEST, new GetTotalSpendCommand(new BaseNetCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
		}

		public void ClearHandlers() {
			this._onItemsChanged = null;
			this._onReceiptSent = null;
			this._onTotalSpendReceived = null;
		}

		/// <summary>
		/// Removing the callback before adding it keeps the delegate from holding it twice. The two
		/// other Register methods use the same pattern.
		/// </summary>
		public void RegisterTotalSpendCallback(OnTotalSpendReceived callback) {
			this._onTotalSpendReceived -= callback;
			this._onTotalSpendReceived += callback;
		}

		public void UnRegisterTotalSpendCallback(OnTotalSpendReceived callback) {
			this._onTotalSpendReceived -= callback;
		}

		public void GetTotalSpend(string masterAccountId, string masterSessionId) {
			EventBus.Dispatch(new GetTotalSpendEvent(masterAccountId, masterSessionId));
		}

		private void GotTotalSpend(Event evt) {
			Logger.LogModel(LogLevel.DEBUG, "Got GotTotalSpend");
			GetTotalSpendResponseEvent totalSpendResponseEvent = (GetTotalSpendResponseEvent)evt;
			
			// On success, callbacks receive the response's IsOk and Spend values. On error, they
			// receive false and 0, so a listener is called either way.
			if (!totalSpendResponseEvent.Error) {
				Logger.LogModel(LogLevel.DEBUG, "GotTotalSpend has no error");
				// Without a registered callback, the response is logged and then dropped.
				if (this._onTotalSpendReceived != null) {
					this._onTotalSpendReceived(totalSpendResponseEvent.IsOk(), totalSpendResponseEvent.Spend);
				}
			} else {
				Logger.LogModel(LogLevel.DEBUG, "GotTotalSpend has an error");
				if (this._onTotalSpendReceived != null) {
					this._onTotalSpendReceived(false, 0);
				}
			}
		}

		private void SentPurchaseReceipt(Event evt) {
			Logger.LogModel(LogLevel.DEBUG, "Got SentPurchaseReceipt");
			SendPuchaseReceiptResponseEvent sendPuchaseReceiptResponseEvent = (SendPuchaseReceiptResponseEvent)evt;
			
			if (!sendPuchaseReceiptResponseEvent.Error) {
				Logger.LogModel(LogLevel.DEBUG, "SentPurchaseReceipt has no error");
				if (this._onReceiptSent != null) {
					this._onReceiptSent(sendPuchaseReceiptResponseEvent.IsOk(), sendPuchaseReceiptResponseEvent.IsDuplicate(), sendPuchaseReceiptResponseEvent.Message, sendPuchaseReceiptResponseEvent.Code);
				}
			} else {
				Logger.LogModel(LogLevel.DEBUG, "SentPurchaseReceipt has an error");
				if (this._onReceiptSent != null) {
					// A failed request is reported as not OK and not a duplicate, with a fixed
					// message and code 500.
					this._onReceiptSent(false, false, "general error", 500);
				}
			}
		}

		private void SetCurrentStoreItems(Event evt) {
			GetStoreItemsResponseEvent getStoreItemsResponseEvent = (GetStoreItemsResponseEvent)evt;
			
			// An error response is ignored. StoreItems keeps its previous value and no callback is
			// called.
			if (!getStoreItemsResponseEvent.Error) {
				this.StoreItems = getStoreItemsResponseEvent.PremiumItems;
				if (this._onItemsChanged != null) {
					this._onItemsChanged(this.StoreItems);
				}
			}
		}

		public void RegisterReceiptSentCallback(OnReceiptSent callback) {
			this._onReceiptSent -= callback;
			this._onReceiptSent += callback;
		}

		public void UnRegisterReceiptSentCallback(OnReceiptSent callback) {
			this._onReceiptSent -= callback;
		}

		public void RegisterStoreItemsUpdateCallback(OnStoreItemsChanged callback) {
			this._onItemsChanged -= callback;
			this._onItemsChanged += callback;
		}

		public void UnregisterStoreItemsUpdateCallback(OnStoreItemsChanged callback) {
			this._onItemsChanged -= callback;
		}

		/// <summary>
		/// Returns what the last successful store items response set; before any has arrived, it
		/// returns the property's default.
		/// </summary>
		public PremiumItems GetCurrentStoreItems() {
			return this.StoreItems;
		}

		public void RequestStoreItems(string storeId, string currencyCode) {
			EventBus.Dispatch(new GetStoreItemsEvent(storeId, currencyCode));
		}

		/// <summary>
		/// Only dispatches the receipt event. The outcome arrives later through the receipt-sent
		/// callbacks.
		/// </summary>
		public void SendPurchaseReceipt(string storeId, string receipt, string mobileId, string privetorUserDeviceId, string accountId, string logData, string storeLanguage, string storeLocale, string storeCurrency) {
			EventBus.Dispatch(new SendPurchaseReceiptEvent(storeId, receipt, mobileId, privetorUserDeviceId, accountId, logData, storeLanguage, storeLocale, storeCurrency));
		}
	}
}
