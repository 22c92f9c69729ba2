/*
 * Reports the outcome of adding an authentication method. The parameterless constructor means
 * success, with Code 200 and an empty message; the other constructor passes true to the base and
 * keeps the server's code and message.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class AddAuthenticationMethodToMasterAccountResponseEvent : ResponseEvent
    {
        public AddAuthenticationMethodToMasterAccountResponseEvent()
            : base(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE)
        {
            ErrorMsg = "";
            Code = 200;
        }

        public AddAuthenticationMethodToMasterAccountResponseEvent(int errorCode, string msg)
            : base(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE, true)
        {
            ErrorMsg = msg;
            Code = errorCode;
        }

        public string ErrorMsg { get; protected set; }
        public int Code { get; protected set; }
    }
}
