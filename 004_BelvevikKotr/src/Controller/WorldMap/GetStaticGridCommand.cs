/*
 * Loads the static part of the world grid for a set of chunks. Execute posts the chunk coordinates
 * to "get_static_grid" and binds this class's ResponseHandler. The handler passes the raw reply
 * text and an error flag to the string overload of GetResponseEvent, which hands the text to
 * World.UpdateStaticGrid and dispatches a GetStaticGridResponseEvent. The JsonNode override
 * instead builds a GetGridResponseEvent from World.FromJson and is not on this path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.WorldMap;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Belvevik.Kotr.Controller.WorldMap {
    public class GetStaticGridCommand : BaseNetCommand {        

        public GetStaticGridCommand(BaseNetCommand.BaseNetContext context) : base(context) {
        }

        public override string GetPath() {
            return "get_static_grid";
        }

        public override string GetRequestBody(RoboPuppy.Event evt) {
            var gridEvent = evt as GetStaticGridEvent;
            if (gridEvent.Chunks.Count < 0)
            {
                return "{}";
            }
            // The body has the same shape as the get_grid request: a bare array of {"x","y"}
            // objects, one per chunk.
            JsonNode coordsArr = new JsonNode(JsonNode.Type.ARRAY);
            foreach (MapPoint point in gridEvent.Chunks) {
                var coordObj = new JsonNode(JsonNode.Type.OBJECT);
                coordObj.AddField("x", point.X);
                coordObj.AddField("y", point.Y);
                coordsArr.Add(coordObj);
            }
            return coordsArr.print();
        }

        public override void Execute(global::Belvevik.RoboPuppy.Event evt)
		{
			// The empty object array means no extra values are passed to the handler.
			context.RequestMaker.DoPost(context.BaseUrl + GetPath(),this.GetRequestBody(evt),this.GetHeaders(), new ResponseHandlerDelegate(this.ResponseHandler), new object[0]);
		}

		protected void ResponseHandler(string responseBody, Dictionary<string, string> responseHeaders, string error, params object [] values)		{			
			// A non-empty error argument is passed on as hasErrors, so failures do not reach
			// UpdateStaticGrid.
			ResponseEvent responseEvent = this.GetResponseEvent (responseBody,!string.IsNullOrEmpty(error));
            if (responseEvent != null)
            {
                KotrContext.Instance.Dispatch(responseEvent);
            }
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, RoboPuppy.Event trigger) {
            if(hasErrors) {
                return new GetGridResponseEvent(true);
            }
            return new GetGridResponseEvent(World.FromJson (responseData));
            
        }

        /// <summary>
        /// The text is not parsed here, so World.UpdateStaticGrid receives it exactly as the server
        /// returned it.
        /// </summary>
        protected ResponseEvent GetResponseEvent(string responseData, bool hasErrors)
        {
            if (hasErrors)
            {
                return new GetStaticGridResponseEvent(true);
            }
            World.UpdateStaticGrid(responseData);

            return new GetStaticGridResponseEvent();        
        }
    }


}
