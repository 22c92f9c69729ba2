/*
 * Private-message channel that sends a private_message call addressed by optionalData, while
 * joining, history, leaving and incoming filtering follow Channel.
 */
namespace Belvevik.Gripeclient.Model
{
    public class PrivateMessageChannel : Channel
    {
        public PrivateMessageChannel(ICommandSender sender, string name) : base(sender, name)
        {
        }

        protected override JsonNode MessageToCommand(ChatMessage message, string optionalData)
        {
            JsonNode command = new JsonNode();
            command.AddField("call", "private_message");
            command.AddField("dest_name", optionalData);
            // This writes the destination into the caller's message object before it is
            // serialized.
            message.Target.Value = optionalData;
            command.AddField("message", message.ToJson().ToString());
            return command;
        }
    }
}
