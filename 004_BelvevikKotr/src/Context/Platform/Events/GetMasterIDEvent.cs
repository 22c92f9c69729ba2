/*
 * Asks for the master id that owns a master session; the session id is the only input.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetMasterIDEvent : Event
    {
        public GetMasterIDEvent(string masterSessionID) 
            : base(EventTypes.GET_MASTER_ID_REQUEST)
        {
            MasterSessionID = masterSessionID;
        }

        public string MasterSessionID { get; protected set; }
    }
}
