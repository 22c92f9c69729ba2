/*
 * Reports the result of creating mobile accounts. Success puts one UserAccount in ResponseDetails
 * with Code 200; the flagged error constructor leaves ResponseDetails null and keeps the server
 * code and message.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class CreateMobileAccountsResponseEvent : ResponseEvent
    {
        public CreateMobileAccountsResponseEvent(UserAccount accountInfos)
            : base(EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE)
        {
            ResponseDetails = accountInfos;
            Code = 200;
        }

        public CreateMobileAccountsResponseEvent(int code, string msg)
            : base(EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE, true)
        {
            ResponseDetails = null;
            Code = code;
            ErrorMsg = msg;
        }

        /// <summary>
        /// Unlike the other members, ResponseDetails has a private setter, so subclasses cannot
        /// replace it.
        /// </summary>
        public UserAccount ResponseDetails { get; private set; }
        public int Code { get; protected set; }
        public string ErrorMsg { get; protected set; }
    }
}
