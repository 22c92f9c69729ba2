/*
 * Sends defensive deployments to "update_defenses". DeploymentData maps each key to a list of unit
 * slots. Each key becomes a field of deployment_data holding an array of {slot_idx, unit_id,
 * amount} objects. The response event only reports hasErrors.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public class UpdateDefensesCommand : BaseNetCommand
	{
		public UpdateDefensesCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		
		public override string GetPath()
		{
			return "update_defenses";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			UpdateDefensesEvent defensesEvent = (UpdateDefensesEvent)evt;

            JsonNode root = JsonNode.obj;
            JsonNode depObj = JsonNode.obj;
            foreach (KeyValuePair<string, List<IUnitSlot>> pair in defensesEvent.DeploymentData)
            {
                JsonNode depArr = JsonNode.arr;
                // slot_idx restarts at 0 for every key and follows list order, so a key with two
                // slots sends indexes 0 and 1 whatever the other keys hold.
                int slotIdx = 0;
                foreach (IUnitSlot slot in pair.Value)
                {
                    JsonNode unitObj = JsonNode.obj;
                    unitObj.AddField("slot_idx", slotIdx);
                    unitObj.AddField("unit_id", slot.UnitId);
                    // The slot's Count is sent under the name amount here, whereas the army update
                    // sends it as count.
                    unitObj.AddField("amount", slot.Count);
                    depArr.Add(unitObj);
                    slotIdx++;
                }
                depObj.AddField(pair.Key, depArr);
            }
		    root.AddField("deployment_data", depObj);
            return root.print();
		}

		protected override ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
            return new UpdateDefensesResponse(hasErrors);
		}
	}
}
