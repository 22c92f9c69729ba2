/*
 * Claims a reward by id and chosen option, optionally tied to a notification, and on success
 * returns the reward id and choice that the server sends back in handler_response.
 */
using System;
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller
{
    public class ClaimRewardCommand : BaseNetCommand
    {
        public ClaimRewardCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "claim_reward";
        }

        public override string GetRequestBody(Event evt)
        {
            ClaimRewardEvent ceEvent = (ClaimRewardEvent)evt;
            JsonNode requestBodyNode = new JsonNode(JsonNode.Type.OBJECT);
            requestBodyNode.AddField("reward_id", ceEvent.RewardId);
            requestBodyNode.AddField("reward_choice", ceEvent.RewardChoice);
            // notification_id is sent only when the event has a non-empty Uuid; a null or empty
            // Uuid leaves the field out.
            if(!String.IsNullOrEmpty(ceEvent.Uuid)){
                requestBodyNode.AddField("notification_id", ceEvent.Uuid);
            }
            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            if(hasErrors)
            {
                // An error reply yields an event with the flag set and no reward values.
                return new ClaimRewardResponseEvent(true);
            }
            JsonNode responseNode = responseData.GetField("handler_response");
            // Both values are read as strings from handler_response.
            return new ClaimRewardResponseEvent(responseNode.GetField("reward_id").str, responseNode.GetField("reward_choice").str);
        }
    }
}
