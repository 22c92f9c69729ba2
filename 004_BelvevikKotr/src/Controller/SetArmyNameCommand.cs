/*
 * Renames the army of one commander. The body carries commander_id and the new name and is sent to
 * "set_army_name", and the response event reports only whether the call failed.
 */
using Belvevik.Kotr.Context.Events;
using System;

namespace Belvevik.Kotr.Controller
{
	public class SetArmyNameCommand : BaseNetCommand
	{
		public SetArmyNameCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		
		public override string GetPath()
		{
			return "set_army_name";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			SetArmyNameEvent setArmyNameEvent = (SetArmyNameEvent)evt;
			JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
			
			jsonNode.AddField("commander_id", setArmyNameEvent.CommanderId);
			jsonNode.AddField("name", setArmyNameEvent.Name);
			return jsonNode.print();
		}
		

		protected override ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{

			// No reply fields are read, and hasErrors is passed through unchanged.
			return new SetArmyNameResponseEvent (hasErrors);
		}
	}
}
