/*
 * Requests a healing speedup for one commander by sending its id, the cost and the currency to
 * "speedup_healing". The response event carries only hasErrors.
 */
using Belvevik.Kotr.Context.Events;
using System;

namespace Belvevik.Kotr.Controller
{
	public class SpeedupHealingCommand : BaseNetCommand
	{
		public SpeedupHealingCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		public override string GetPath()
		{
			return "speedup_healing";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			SpeedupHealingEvent speedupEvent = (SpeedupHealingEvent)evt;
			JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
			
			jsonNode.AddField("commander_id", speedupEvent.CommanderId);
			jsonNode.AddField ("cost",speedupEvent.Cost );

            // GOLD is sent as "gold", and every other SPEEDUP_CURRENCY value is sent as "silver".
            if(speedupEvent.Currency==SPEEDUP_CURRENCY.GOLD){
				jsonNode.AddField("currency", "gold");
			}else{
				jsonNode.AddField("currency", "silver");
			}
			return jsonNode.print();
		}

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{

			return new SpeedupHealingResponseEvent (hasErrors);
		}
	}
}
