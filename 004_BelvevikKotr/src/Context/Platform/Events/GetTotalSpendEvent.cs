/*
 * Asks for the total spend of a master account. The account id comes before the session id, the
 * reverse of the session-first order in AddAuthenticationMethodToMasterAccountEvent.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetTotalSpendEvent : Event
    {
        public GetTotalSpendEvent(string masterAccountId, string masterSessionId)
            : base(EventTypes.GET_TOTAL_SPEND_REQUEST)
        {
            MasterAccountId = masterAccountId;
            MasterSessionId = masterSessionId;
        }

        public string MasterAccountId {get; protected set;}
        public string MasterSessionId {get; protected set;}
    }
}
