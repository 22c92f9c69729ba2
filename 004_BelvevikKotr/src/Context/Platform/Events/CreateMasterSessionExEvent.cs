/*
 * Asks for a master session built from a whole UserAccount rather than from separate ids.
 */
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class CreateMasterSessionExEvent : Event
    {
        public CreateMasterSessionExEvent(UserAccount account)
            : base(EventTypes.CREATE_MOBILE_MASTER_SESSION_REQUEST)
        {
            Accountinfo = account;

            // A null account is logged as an error but is still stored and the event still built,
            // so its handler can receive a null Accountinfo.
            if (account == null)
            {
                Lumberjack.Logger.LogCommand(Lumberjack.LogLevel.ERROR, "CreateMasterSessionExEvent account is NULL but shouldn't");
            }
        }

        public UserAccount Accountinfo { get; protected set; }
    }
}
