/*
 * Returns the master-session result. On success AccountInfo holds the account and Code is 200; on
 * failure the base is flagged, AccountInfo is null and the server's message and code are kept.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class CreateMasterSessionExResponseEvent : ResponseEvent
    {
        public CreateMasterSessionExResponseEvent(UserAccount accInfo)
            : base(EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE)
        {
            AccountInfo = accInfo;
            Code = 200;
        }

        /// <summary>
        /// Takes the message before the code, the reverse of the other error constructors in these
        /// events.
        /// </summary>
        public CreateMasterSessionExResponseEvent(string errorMsg, int code)
            : base(EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE, true)
        {
            AccountInfo = null;
            ErrorMsg = errorMsg;
            Code = code;
        }

        public UserAccount AccountInfo { get; protected set; }
        public string ErrorMsg { get; protected set; }
        public int Code { get; protected set; }
    }
}
