/*
 * Downloads the static buff table as CSV text and loads it row by row into the buff service.
 * Execute issues a GET to "static_buffs" and binds this class's ResponseHandler, which takes the
 * raw body text instead of parsed JSON. On success the string overload of GetResponseEvent loads
 * the rows and a StaticBuffResponseEvent is dispatched; on failure the dispatched event has its
 * error flag set. The JsonNode override returns null and plays no part in this path.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.Battles;

namespace Belvevik.Kotr.Controller
{
	public class StaticBuffSyncCommand : BaseNetCommand
	{
		public StaticBuffSyncCommand(BaseNetCommand.BaseNetContext context) : base(context)
		{
		}

		
		public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{

			context.RequestMaker.DoGet(context.BaseUrl + GetPath(),this.GetRequestBody(evt),this.GetHeaders(), new ResponseHandlerDelegate(this.ResponseHandler));
		}
		
		public override string GetPath()
		{

			return "static_buffs";
		}
		
		public override string GetRequestBody(global::Belvevik.RoboPuppy.Event evt)
		{
			return "{}";
		}
		protected void ResponseHandler(string responseBody, Dictionary<string, string> responseHeaders, string errors, params object [] values)
		{

			// A failed request or an empty body is not parsed; the event reports the error instead.
			if (!string.IsNullOrEmpty (errors) || responseBody == null) {
				KotrContext.Instance.Dispatch (new StaticBuffResponseEvent (true));
				return;
			}
			// The second argument is null because no error list is built here; failures were
			// already handled above.
			ResponseEvent responseEvent = this.GetResponseEvent (responseBody, null);
			
			if (responseEvent != null) {
				KotrContext.Instance.Dispatch (responseEvent);
				
			}
		}

		protected override Belvevik.Kotr.Context.Events.ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, global::Belvevik.RoboPuppy.Event trigger){
			return null;
		}
		/// <summary>
		/// Once LoadCSV finishes this always returns a success event, and the errors list is not
		/// read.
		/// </summary>
		protected ResponseEvent GetResponseEvent(string responseData,List<KOTRError> errors)
		{
			LoadCSV (responseData);
			return new StaticBuffResponseEvent();
		}

		private void LoadCSV(string text){

			IBuffService buffService = (IBuffService)KotrContext.Instance.Services.GetService (KotrContext.ServiceType.BUFF_SERVICE);
			
			// The text is split on '\n' into rows, and the loop skips row 0 as the header line.
			string[] rows = text.Split ("\n" [0]);
			for(int i=1;i<rows.Length;i++){
				string[] strs = rows [i].Split (","[0]);
				// Only rows with exactly seven comma-separated fields reach LoadRow. The row
				// "a,b,c,d,e,f,g" is loaded, while a blank trailing line (one field) or a row with
				// a comma inside a value is skipped.
				if(strs.Length==7){
					buffService.LoadRow(strs);
					
				}
			}

		}
	}
}
