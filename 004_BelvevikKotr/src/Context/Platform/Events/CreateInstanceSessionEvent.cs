/*
 * Requests an instance session for an account within an existing master session. The two strings
 * are stored as given, so their order at the call site matters.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class CreateInstanceSessionEvent : Event
    {
        public CreateInstanceSessionEvent(string accountId, string masterSessionId)
            : base(EventTypes.CREATE_INSTANCE_SESSION_REQUEST)
        {
            AccountId = accountId;
            MasterSessionId = masterSessionId;
        }

        public string AccountId { get; protected set; }
        public string MasterSessionId { get; protected set; }
    }
}
