/*
 * Broadcast channel: a sent message is wrapped in a "broadcast" call with the message JSON carried
 * as a string field, and only incoming commands whose call is "broadcast" are logged.
 */
namespace Belvevik.Gripeclient.Model
{
    public class BroadcastChannel : ChannelBase
    {
        public BroadcastChannel(ICommandSender sender) : base(sender)
        {
        }

        protected override JsonNode MessageToCommand(ChatMessage message, string optionalData)
        {
            JsonNode command = new JsonNode();
            command.AddField("call", "broadcast");
            command.AddField("message", message.ToJson().ToString());
            return command;
        }

        protected override bool ShouldAcceptMessage(JsonNode command)
        {
            return  command.GetField("call").str.Equals("broadcast");
        }
    }
}
