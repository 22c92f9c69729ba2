/*
 * Returns the master id for a session with Code 200. The error constructor instead gives a flagged
 * event with the server's code and message and a null MasterID.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetMasterIDResponseEvent : ResponseEvent
    {
        public GetMasterIDResponseEvent(string masterId)
            : base(EventTypes.GET_MASTER_ID_RESPONSE)
        {
            MasterID = masterId;
            Code = 200;
        }

        public GetMasterIDResponseEvent(int code, string msg)
            : base(EventTypes.GET_MASTER_ID_RESPONSE, true)
        {
            Code = code;
            ErrorMsg = msg;
        }

        public string MasterID { get; protected set; }
        public int Code { get; protected set; }
        public string ErrorMsg { get; protected set; }
    }
}
