/*
 * Asks for the instance account that belongs to a master account.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetInstanceAccountsEvent : Event
    {
        /// <summary>
        /// Takes masterId before masterSessionId; both are strings, so a swapped call still
        /// compiles.
        /// </summary>
        public GetInstanceAccountsEvent(string masterId, string masterSessionId)
            : base(EventTypes.GET_INSTANCE_ACCOUNT_REQUEST)
        {
            MasterID = masterId;
            MasterSessionID = masterSessionId;
        }

        public string MasterSessionID { get; protected set; }
        public string MasterID { get; protected set; }
    }
}
