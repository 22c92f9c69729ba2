/*
 * Named channel that turns join, history, leave and send requests into JSON commands tagged with
 * its Name, and keeps only incoming messages addressed to that same name.
 */
namespace Belvevik.Gripeclient.Model
{
    public class Channel : ChannelBase
    {
        public string Name { get; protected set; }

        public Channel(ICommandSender sender, string name) : base(sender)
        {
            Name = name;
        }

        /// <summary>
        /// Overriding this hook makes Establish send a join_channel command; the base version
        /// returns null and sends nothing.
        /// </summary>
        protected override JsonNode MakeEstablishCommand()
        {
            JsonNode command = new JsonNode();
            command.AddField("call", "join_channel");
            command.AddField("channel",Name);
            return command;
        }

        protected override JsonNode MakeHistoryCommand()
        {
            JsonNode command = new JsonNode();
            command.AddField("call", "get_channel_history");
            command.AddField("channel", Name);
            return command;
        }

        protected override JsonNode MakeLeaveCommand()
        {
            JsonNode command = new JsonNode();
            command.AddField("call", "leave_channel");
            command.AddField("channel",Name);
            return command;
        }

        /// <summary>
        /// The message is serialized to text and nested as a string, so receivers parse it a second
        /// time.
        /// </summary>
        protected override JsonNode MessageToCommand(ChatMessage message, string optionalData)
        {
            JsonNode command = new JsonNode();
            command.AddField("call", "channel_message");
            command.AddField("channel", Name);
            command.AddField("message", message.ToJson().ToString());
            return command;
        }

        /// <summary>
        /// Both call and channel must match, so a channel_message for another channel name is
        /// ignored.
        /// </summary>
        protected override bool ShouldAcceptMessage(JsonNode command)
        {
            return command.GetField("call").str.Equals("channel_message") &&
                   command.GetField("channel").str.Equals(Name);
        }
    }
}
