/*
 * Reads a template step's Sequence from JSON by looking at its "type" field, matched
 * case-insensitively, and deserializing into the matching step class. Writing emits the object's
 * own properties through the given serializer.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flash.Configuration.Sequence
{
    public class SequenceTemplateJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Sequence);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            var jType = jObject.GetValue("type", StringComparison.OrdinalIgnoreCase)!.Value<string>();

            // Only five step types are accepted. "SequenceMove" mirrors the XML name of
            // SequenceMotorMove, and any other value throws NotImplementedException.
            return jType switch
            {
                "SequenceMove" => jObject.ToObject<SequenceMotorMove>(),
                nameof(SequenceTwoStateMove) => jObject.ToObject<SequenceTwoStateMove>(),
                nameof(SequenceMultiAxisArmMove) => jObject.ToObject<SequenceMultiAxisArmMove>(),
                nameof(SequenceMovePlateConditional) => jObject.ToObject<SequenceMovePlateConditional>(),
                nameof(SequenceWait) => jObject.ToObject<SequenceWait>(),
                _ => throw new NotImplementedException()
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var obj = JObject.FromObject(value, serializer);
            obj.WriteTo(writer);
        }
    }
}
