/*
 * Speeds up a queued task. The body names the queue by its integer enum value and the task by its
 * item id. Response handling is left to AsyncCompleteCommand, because no GetResponseEvent is
 * overridden here.
 */
using Belvevik.Kotr.Context.Events;
using System;

namespace Belvevik.Kotr.Controller
{
	public class SpeedupTaskCommand : AsyncCompleteCommand
	{
		public SpeedupTaskCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		public override string GetPath()
		{
			return "speedup_task";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			SpeedupTaskEvent taskEvent = (SpeedupTaskEvent)evt;
			JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
			
			jsonNode.AddField("queue_id", (int)taskEvent.Queue);
			jsonNode.AddField("task_id", taskEvent.ItemId);
			return jsonNode.print();
		}
	}
}
