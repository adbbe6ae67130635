using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvdaRen.Models
{
    /// <summary>
    /// Reads a dictionary property that the server sends as a JSON object, or as [] (the PHP form of
    /// an empty map). [] and null both give an empty dictionary of the property's type. Writes the
    /// dictionary as an object.
    /// </summary>
    public class EmptyArrayOrDictionaryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IDictionary).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            IDictionary result = (IDictionary)Activator.CreateInstance(objectType);
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return result;
                case JsonToken.StartArray:
                    // Only an empty array means an empty map; its items, if any, are skipped.
                    JArray.Load(reader);
                    return result;
                case JsonToken.StartObject:
                    serializer.Populate(reader, result);
                    return result;
                default:
                    throw new JsonSerializationException("Unexpected token " + reader.TokenType + " for " + objectType.Name + ".");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteStartObject();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                writer.WritePropertyName(Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture));
                serializer.Serialize(writer, entry.Value);
            }
            writer.WriteEndObject();
        }
    }
}
