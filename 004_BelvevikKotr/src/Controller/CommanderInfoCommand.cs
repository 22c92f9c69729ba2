/*
 * Fetches the details of one commander belonging to a given user and returns them in a
 * CommanderInfoResponseEvent that also carries the triggering CommanderInfoEvent.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Controller
{
    public class CommanderInfoCommand : BaseNetCommand
    {
        public CommanderInfoCommand(BaseNetContext context) : base(context){ }

        public override string GetPath()
        {
            return "commander_breakdown";
        }
        public override string GetRequestBody(Event evt)
        {
            CommanderInfoEvent ciEvt = (CommanderInfoEvent)evt;
            JsonNode requestBodyNode = new JsonNode();
            requestBodyNode.AddField("user_id", ciEvt.UserId);
            requestBodyNode.AddField("commander_id", ciEvt.CommanderId);
            return requestBodyNode.print();
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger)
        {
            if (!hasErrors) {
                // On success the commander data is read from the commander_info field and parsed
                // with CommanderInfo.FromJson.
                JsonNode responseNode = responseData.GetField("commander_info");
                CommanderInfo ciInfo = CommanderInfo.FromJson (responseNode);
                return new CommanderInfoResponseEvent (ciInfo, (CommanderInfoEvent)trigger);
            } else {
                // The trigger is passed through in both branches; here it travels without any
                // commander info.
                return new CommanderInfoResponseEvent ((CommanderInfoEvent) trigger);
            }
        }
    }
}
