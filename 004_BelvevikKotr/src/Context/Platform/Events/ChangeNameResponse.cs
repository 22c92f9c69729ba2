/*
 * Holds the name-change result. The success constructor sets only UserName and leaves ErrorCode at
 * 0; the error constructor sets only ErrorCode and leaves UserName null.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class ChangeNameResponse : ResponseEvent
    {
        public ChangeNameResponse(string userName)
            : base(EventTypes.CHANGE_NAME_RESPONSE)
        {
            UserName = userName;
        }

        public ChangeNameResponse(bool hasErrors, int code)
            : base(EventTypes.CHANGE_NAME_RESPONSE, hasErrors)
        {
            ErrorCode = code;
        }

        public string UserName { get; protected set; }
        public int ErrorCode { get; protected set; }
    }
}
