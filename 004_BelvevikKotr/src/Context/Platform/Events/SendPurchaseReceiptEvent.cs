/*
 * Carries what is sent with a store purchase receipt: the store id and receipt, mobile and account
 * ids, log data, the store's language, locale and currency, and a PrivetorUserId.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class SendPurchaseReceiptEvent : Event
    {
        /// <summary>
        /// privetorUserId is the fourth argument but is assigned last; argument order must match
        /// callers exactly since all are strings.
        /// </summary>
        public SendPurchaseReceiptEvent(string storeId, string receipt, string mobileId, string privetorUserId, string accountId, string logData, string storeLanguage, string storeLocale, string storeCurrency)
            : base(EventTypes.SEND_PURCHASE_RECEIPT_REQUEST)
        {
            // Each value is stored exactly as passed, including null or empty strings; nothing
            // here checks the receipt or the store fields.
            StoreId = storeId;
            Receipt = receipt;
            MobileId = mobileId;
            AccountId = accountId;
            LogData = logData;
            StoreLanguage = storeLanguage;
            StoreLocale = storeLocale;
            StoreCurrency = storeCurrency;
            PrivetorUserId = privetorUserId;
        }

        public string StoreId {get; protected set;}
        public string Receipt {get; protected set;}
        public string MobileId {get; protected set;}
        public string AccountId {get; protected set;}
        /// <summary>
        /// LogData is passed along untouched like the rest; this class neither builds nor reads it.
        /// </summary>
        public string LogData { get; protected set; }
        public string StoreLanguage { get; protected set; }
        public string StoreLocale { get; protected set; }
        public string StoreCurrency { get; protected set; }
        public string PrivetorUserId { get; protected set; }
    }
}
