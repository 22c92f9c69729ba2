/*
 * Chat message whose fields pair a JSON key with a value; ToJson serializes it, and FromJson
 * rebuilds it from a node plus a server timestamp passed separately.
 */
namespace Belvevik.Gripeclient.Model
{
    public class ChatMessage
    {
        /// <summary>
        /// Empty-string defaults let FromJson create an instance and then overwrite each value by
        /// key.
        /// </summary>
        public ChatMessage() : this("", "", "", "")
        {
        }

        public ChatMessage(string username, string message, string crestId, string time)
        {
            Username = new StringField("name", username);
            // Target starts null; PrivateMessageChannel sets it before sending.
            Target = new StringField("target", null);
            Message = new StringField("msg", message);
            CrestId = new StringField("crestId", crestId);
            Time = new StringField("time", time);
        }

        public StringField Username { get; set; }

        public StringField Target { get; set; }

        public StringField Message { get; set; }

        public StringField CrestId { get; set; }

        public StringField Time { get; set; }

        public long? ServerTimestamp { get; set; }

        public JsonNode ToJson()
        {
            var result = new JsonNode();
            result.AddField(Username.Key, Username.Value);
            result.AddField(Message.Key, Message.Value);
            result.AddField(CrestId.Key, CrestId.Value);
            result.AddField(Target.Key, Target.Value);
            result.AddField(Time.Key, Time.Value);

            return result;
        }

        public static ChatMessage FromJson(JsonNode jsonNode, long timestamp)
        {
            var result = new ChatMessage();
            result.Username.Value = jsonNode[result.Username.Key].str;
            result.Message.Value = jsonNode[result.Message.Key].str;
            result.CrestId.Value = jsonNode[result.CrestId.Key].str;
            result.Time.Value = jsonNode[result.Time.Key].str;
            // Target is optional in incoming JSON, so a missing field leaves it null, while the
            // four other keys are read without a presence check.
            result.Target.Value = jsonNode.HasFieldValue(result.Target.Key) ? jsonNode.GetNullableField(result.Target.Key).str : null;

            // ServerTimestamp stays null on locally built messages and is set only here.
            result.ServerTimestamp = timestamp;
            return result;
        }
    }
}
