/*
 * Asks the server to skip the tutorial. The request body is an empty JSON object because nothing
 * from the event is sent. Every reply, failed or not, yields the same SkipTutorialResponseEvent,
 * which has no error flag.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using System;
using UnityEngine;

namespace Belvevik.Kotr.Controller
{
	public class SkipTutorialCommand : BaseNetCommand
	{
		public SkipTutorialCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		
		public override string GetPath()
		{
			return "skip_tutorial";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
			
			return jsonNode.print();
		}
		

		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{

			return new SkipTutorialResponseEvent ();
		}
	}
}
