/*
 * Unlocks a commander by id. The body sent to "unlock_commander" carries only commander_id. The
 * reply's handler_response.commander_id is copied into UnlockCommanderResponseEvent together with
 * the error flag.
 */
using Belvevik.Kotr.Context.Events;
using System;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Controller
{
	public class UnlockCommanderCommand : BaseNetCommand
	{
		public UnlockCommanderCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}

		public override string GetPath()
		{
			return "unlock_commander";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			UnlockCommanderEvent unlock = (UnlockCommanderEvent)evt;
		    JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
			// The id sent here comes from the event, while the response event takes the id that
			// the server returns.
			jsonNode.AddField("commander_id", unlock.CommanderId);
			return jsonNode.print();
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
            JsonNode handlerResponse = responseData.GetField("handler_response");
			// The id is read even when hasErrors is set; an error reply without
			// handler_response.commander_id reports a default id of 0.
			JsonNode commanderId = handlerResponse != null ? handlerResponse.GetField("commander_id") : null;
			return new UnlockCommanderResponseEvent(commanderId != null ? commanderId.i : 0,hasErrors);
		}
	}
}
