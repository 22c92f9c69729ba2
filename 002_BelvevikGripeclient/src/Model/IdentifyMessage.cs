/*
 * Builds the identify command: ToJson produces an object with call set to "identify" and name set
 * to the constructor's name, in that order.
 */
namespace Belvevik.Gripeclient.Model
{
    public class IdentifyMessage
    {
        public StringField Name { get; protected set; }
        public StringField Call { get; set; }
        
        public IdentifyMessage(string name)
        {
            Call = new StringField("call", "identify");
            Name = new StringField("name", name);
        }

        public JsonNode ToJson()
        {
            var result = new JsonNode();
            result.AddField(Call.Key, Call.Value);
            result.AddField(Name.Key, Name.Value);

            return result;
        }
    }
}
