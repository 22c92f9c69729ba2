/*
 * Answers an instance-session request. Success carries the new GameSessionId with Code 200. The
 * error constructor flags the event through the base, records the server code and message, and
 * leaves GameSessionId null.
 */
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class CreateInstanceSessionResponseEvent : ResponseEvent
    {
        public CreateInstanceSessionResponseEvent(string gameSessionId)
            : base(EventTypes.CREATE_INSTANCE_SESSION_RESPONSE)
        {
            GameSessionId = gameSessionId;
            Code = 200;
        }

        public CreateInstanceSessionResponseEvent(int code, string msg)
            : base(EventTypes.CREATE_INSTANCE_SESSION_RESPONSE, true)
        {
            Code = code;
            ErrorMsg = msg;
        }

        public string GameSessionId { get; protected set; }
        public int Code { get; protected set; }
        public string ErrorMsg { get; protected set; }
    }
}
