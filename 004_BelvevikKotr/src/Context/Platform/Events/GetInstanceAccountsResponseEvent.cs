/*
 * Reports one instance account. Success gives its name, numeric instance id and account id with
 * Code 200; failure flags the base and sets only the code and message.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetInstanceAccountsResponseEvent : ResponseEvent
    {
        public GetInstanceAccountsResponseEvent(string accountName, int instanceId, string instanceAccountId)
            : base(EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE)
        {
            AccountName = accountName;
            InstanceId = instanceId;
            InstanceAccountId = instanceAccountId;
            Code = 200;
        }

        /// <summary>
        /// On this path InstanceId stays 0 and the string fields stay null, so check the error flag
        /// or Code before reading them.
        /// </summary>
        public GetInstanceAccountsResponseEvent(int code, string msg)
            : base(EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE, true)
        {
            Code = code;
            ErrorMsg = msg;
        }

        public string AccountName { get; protected set; }
        public int InstanceId { get; protected set; }
        public string InstanceAccountId { get; protected set; }
        public int Code { get; protected set; }
        public string ErrorMsg { get; protected set; }
    }
}
