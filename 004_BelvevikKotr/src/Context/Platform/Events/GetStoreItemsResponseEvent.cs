/*
 * Carries the store items result. Success passes false to the base explicitly; the flag-only
 * constructor leaves PremiumItems null whatever flag it receives.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetStoreItemsResponseEvent : ResponseEvent
    {
        public GetStoreItemsResponseEvent(PremiumItems premiumItems) 
            : base(EventTypes.GET_STORE_ITEMS_RESPONSE, false)
        {
            PremiumItems = premiumItems;
        }

        public GetStoreItemsResponseEvent(bool hasErrors)
            : base(EventTypes.GET_STORE_ITEMS_RESPONSE, hasErrors)
        {
        }


        public PremiumItems PremiumItems { get; protected set; }
    }
}
