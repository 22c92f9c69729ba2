namespace Belvevik.Gripeclient.Model
{
    /// <summary>
    /// One named string value of a chat message; the key is its field name in the message's JSON.
    /// </summary>
    public class StringField
    {
        public StringField(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }

        public string Value { get; set; }
    }
}
