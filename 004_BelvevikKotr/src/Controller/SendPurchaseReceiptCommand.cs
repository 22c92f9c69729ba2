/*
 * Sends a store purchase receipt to the platform service as a POST and turns the reply into a
 * SendPuchaseReceiptResponseEvent. Execute fills the store id into the path template from GetPath,
 * builds the JSON body with GetRequestBody and hands the ResponseHandler delegate to the request
 * maker. GetResponseEvent then turns the reply into either an error event or an event carrying the
 * server's message and code.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using System;
using UnityEngine;

namespace Belvevik.Kotr.Controller
{
	public class SendPurchaseReceiptCommand : BaseNetCommand
	{
		public SendPurchaseReceiptCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}
		
		public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{
			SendPurchaseReceiptEvent sendPurchaseReceiptEvent = (SendPurchaseReceiptEvent)evt;
			// GetPath returns a template, so the store id must be substituted here. For store id 7
			// the path becomes "/v1/privetor/7/receipt", which is appended directly to BaseUrl.
			string path = string.Format(this.GetPath(), sendPurchaseReceiptEvent.StoreId);
			// The empty object array is the extra-values argument for the handler, so no values
			// are passed through to it.
			this.context.RequestMaker.DoPost(this.context.BaseUrl + path, this.GetRequestBody(evt),base.GetHeaders(), new ResponseHandlerDelegate(this.ResponseHandler), new object[0]);
		}

		
		public override string GetPath()
		{
			return "/v1/privetor/{0}/receipt";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			SendPurchaseReceiptEvent sendPurchaseReceiptEvent = (SendPurchaseReceiptEvent)evt;
			JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
		
			// Every purchase field is written whether or not it is empty; only the log comment
			// below is optional.
			jsonNode.AddField("receipt", sendPurchaseReceiptEvent.Receipt);
			jsonNode.AddField("mobile_id", sendPurchaseReceiptEvent.MobileId);
			jsonNode.AddField("account_id", sendPurchaseReceiptEvent.AccountId);
			jsonNode.AddField("language", sendPurchaseReceiptEvent.StoreLanguage);
			jsonNode.AddField("locale", sendPurchaseReceiptEvent.StoreLocale);
			jsonNode.AddField("currency", sendPurchaseReceiptEvent.StoreCurrency);
			jsonNode.AddField("privetor_user_id", sendPurchaseReceiptEvent.PrivetorUserId);
			JsonNode jsonNode2 = new JsonNode(JsonNode.Type.OBJECT);
			// log_data is always present: with no LogData it is an empty object, otherwise it
			// holds a single "comment" field.
			if (!string.IsNullOrEmpty(sendPurchaseReceiptEvent.LogData))
			{
				jsonNode2.AddField("comment", sendPurchaseReceiptEvent.LogData);
			}
			jsonNode.AddField("log_data", jsonNode2);
			return jsonNode.print();
		}

		
		protected override Belvevik.Kotr.Context.Events.ResponseEvent GetResponseEvent(JsonNode responseData,bool hasErrors, global::Belvevik.RoboPuppy.Event trigger)
		{
			if (hasErrors)
			{
				// On error nothing is read from responseData, and the event carries only the error
				// flag.
				Logger.LogModel(LogLevel.ERROR, "SendPurchaseReceiptCommand had error");
				return new SendPuchaseReceiptResponseEvent(true);
			}
			Logger.LogModel(LogLevel.DEBUG, responseData.print());
			// A successful reply is read for msg as a string and code as an integer, and both are
			// copied into the event.
			return new SendPuchaseReceiptResponseEvent(responseData.GetField("msg").str, responseData.GetField("code").i);
		}
	}
}
