/*
 * Requests the item list of one store together with a currency code. Both strings are stored
 * unchanged and checked nowhere in this class.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetStoreItemsEvent : Event
    {
        public GetStoreItemsEvent(string storeId, string currencyCode) 
            : base(EventTypes.GET_STORE_ITEMS_REQUEST)
        {
            StoreId = storeId;
            CurrencyCode = currencyCode;
        }

        public string StoreId { get; protected set; }
        public string CurrencyCode { get; protected set; }
    }
}
