using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using UnityEngine;

namespace Belvevik.Kotr.Controller
{
	/// <summary>
	/// Handles the request to get the static model (gamedata items that don't change).
	/// </summary>
	public class StaticSyncCommand : BaseNetCommand
	{
		public StaticSyncCommand(BaseNetCommand.BaseNetContext context) : base (context)
		{
		}
		
		public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{
			// The model is cleared only once a successful response arrives, just before the
			// response event applies the new static model.
			context.RequestMaker.DoGet(context.BaseUrl + GetPath(),this.GetRequestBody(evt),this.GetHeaders(), new ResponseHandlerDelegate(this.ResponseHandler));
		}

		public override string GetPath()
		{
			return "static_model";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			return "{}";
		}
		
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
			if (hasErrors) {
				// On error the event carries no model, and StaticSyncResponseCommand then skips
				// the update.
				return new StaticSyncResponseEvent(hasErrors);					
			}else{
				Belvevik.Lumberjack.Logger.LogCommand (Belvevik.Lumberjack.LogLevel.DEBUG, "Static Sync response received correctly");
				// A successful reply must contain a "static_model" node.
				StaticModel staticModel = StaticModel.FromJson(responseData["static_model"]);
				Kotr.Context.KotrContext.Instance.ClearModel ();
				return new StaticSyncResponseEvent(staticModel);
				
			}
			
		}
	}
}
