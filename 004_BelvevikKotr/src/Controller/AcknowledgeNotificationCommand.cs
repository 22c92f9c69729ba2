/*
 * Sends the notification uuids to acknowledge to the acknowledge_notifications endpoint as a JSON
 * body. Any reply becomes a response event that carries only the error flag.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;
using System;

namespace Belvevik.Kotr.Controller
{
    public class AcknowledgeNotificationCommand : BaseNetCommand
    {
        public AcknowledgeNotificationCommand(BaseNetContext context)
            : base(context)
        {
        }

        public override string GetPath()
        {
            return "acknowledge_notifications";
        }

        public override string GetRequestBody(Event evt)
        {
            AcknowledgeNotificationEvent nEvt = (AcknowledgeNotificationEvent)evt;
            
            JsonNode req = new JsonNode(JsonNode.Type.OBJECT);

            var notifications = new JsonNode(JsonNode.Type.ARRAY);
            // Each uuid becomes a string element, in list order, so two uuids give a two-element
            // array; an empty list still sends an empty notifications array.
            foreach(var uuid in nEvt.NotificationUuidList)
            {
                notifications.Add(new JsonNode { str = uuid });
            }
            req.AddField("notifications", notifications);

            return req.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            // The reply body is ignored and only hasErrors reaches the event.
            return new AcknowledgeNofiticationResponseEvent(hasErrors);
        }
    }
}
