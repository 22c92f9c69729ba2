/*
 * Lists the alliance actions a request can ask for, from creation to kicking members.
 */
#region

using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;

#endregion

namespace Belvevik.Kotr.Context.Events.Info {
    public enum AllianceRequest {
        CREATE,
        JOIN,
        ACCEPT_MEMBER,
        REJECT_MEMBER,
        LEAVE,
        KICK_MEMBER
    }
}
