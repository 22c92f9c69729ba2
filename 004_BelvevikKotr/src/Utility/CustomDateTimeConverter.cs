/*
 * A Json.NET converter that only reads. It casts each value's token to string and parses it with
 * the context's date-time factory, while writing throws NotSupportedException.
 */
using Newtonsoft.Json;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Utility
{
	public class CustomDateTimeConverter : JsonConverter
    {
        public CustomDateTimeConverter()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // this class exists only for reading objects
            throw new System.NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			return KotrContext.Instance.DateTimeFactory.Parse((string)reader.Value);
		}

        public override bool CanConvert(System.Type objectType)
        {
            // Accepts every type, so where the converter is registered decides which values it
            // parses.
            return true;
        }
    }
}
