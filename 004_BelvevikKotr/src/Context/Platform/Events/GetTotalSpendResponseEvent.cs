/*
 * Holds a spend total together with the server code, or only an error flag.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetTotalSpendResponseEvent : ResponseEvent
    {
        /// <summary>
        /// The base flag is false here whatever the code is, so a non-200 code shows only through
        /// IsOk.
        /// </summary>
        public GetTotalSpendResponseEvent(double totalUSD, int code)
            : base(EventTypes.GET_TOTAL_SPEND_RESPONSE, false)
        {
            Spend = totalUSD;
            Code = code;
        }

        public GetTotalSpendResponseEvent(bool hasErrors)
            : base(EventTypes.GET_TOTAL_SPEND_RESPONSE, hasErrors)
        {
        }

        public double Spend { get; protected set; }
        public int Code { get; protected set; }

        /// <summary>
        /// A flag-only response keeps Code at 0, so IsOk returns false for it.
        /// </summary>
        public bool IsOk()
        {
            return Code == 200;
        }
    }
}
