/*
 * Carries the input for linking a username and password login to an existing master account. The
 * command that sends it puts MasterId into the request path and uses MasterSessionId when set,
 * otherwise Token.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class AddAuthenticationMethodToMasterAccountEvent : Event
    {
        /// <summary>
        /// All six arguments are strings, so swapping masterSessionId and masterId still compiles;
        /// here the session id comes first.
        /// </summary>
        public AddAuthenticationMethodToMasterAccountEvent(string masterSessionId, string masterId, string token, string username, string password, string source)
            : base(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST)
        {
            MasterSessionId = masterSessionId;
            MasterId = masterId;
            Token = token;
            Username = username;
            Password = password;
            Source = source;
        }

        public string MasterId { get; private set; }
        public string MasterSessionId { get; private set; }
        public string Token { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public string Source { get; private set; }
    }
}
