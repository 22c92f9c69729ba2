/*
 * Sends one of several alliance actions (create, join, accept, reject, leave or kick), choosing
 * the endpoint from the request kind and sending the kind's integer value in the body. On success,
 * an "alliance_id" field in the reply is copied into the kingdom model.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;

#pragma warning disable 0618
namespace Belvevik.Kotr.Controller.KingdomInfo {
	public class ModifyAllianceCommand:BaseNetCommand {
		public ModifyAllianceCommand(BaseNetContext context) : base(context) {}

		public override string GetPath(Event evt) {
			var request = (ModifyAllianceEvent)evt;
			// Join puts AllianceId in the path, while accept, reject and kick put NewUserId there;
			// create and leave use fixed paths, and any other kind throws NotImplementedException.
			switch(request.Request) {
			case AllianceRequest.CREATE:
				return string.Format("alliance", request.AllianceId);
			case AllianceRequest.JOIN:
				return string.Format("alliance/{0}/join", request.AllianceId);
			case AllianceRequest.ACCEPT_MEMBER:
				return string.Format("alliance/accept/{0}", request.NewUserId);
			case AllianceRequest.REJECT_MEMBER:
				return string.Format("alliance/reject/{0}", request.NewUserId);
			case AllianceRequest.LEAVE:
				return string.Format("alliance/leave", request.AllianceId);
			case AllianceRequest.KICK_MEMBER:
				return string.Format("alliance/kick/{0}", request.NewUserId);
			default:
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// This overload throws on every call, because the path for this command depends on the
		/// request kind and comes from the overload above.
		/// </summary>
		public override string GetPath() {
			throw new NotImplementedException();
		}

		public override string GetRequestBody(Event evt) {
			var request = (ModifyAllianceEvent)evt;
			
			JsonNode body = JsonNode.obj;
			body.AddField("request", (int)request.Request);
			
			// Only create adds a further field, alliance_name.
			switch(request.Request) {
			case AllianceRequest.CREATE:
				body.AddField("alliance_name", request.AllianceName);
				break;
			}

			return body.print();
		}
		
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
			if(hasErrors) {
				return new AllianceModifyResponse(true);
			} else {

				if(responseData.HasField("alliance_id")) {
					// A JSON null clears the alliance, while a missing field leaves it unchanged.
					KotrContext.Instance.Model.Kingdom.Alliance = 
						responseData.GetField("alliance_id").type != JsonNode.Type.NULL
							? responseData.GetField("alliance_id").str 
							: null;
				}
				return new AllianceModifyResponse();
			}
		}
	}

}
#pragma warning restore 0618
