/*
 * Deserializes polymorphic sensor settings from JSON. It loads the object, parses its "Type" field
 * as a sensor type and builds the matching settings class. CanWrite is false, so Json.NET never
 * calls WriteJson and writes these objects with its normal handling.
 */
using System;
using Talbetra.Flash.Driver.Sensor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flash.Configuration.SensorSettings
{
    public class SensorSettingJsonConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SensorSetting);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue,
            JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            // The field name is matched case-insensitively, so "type" or "TYPE" also work, and the
            // enum value itself is parsed ignoring case.
            var jType = jObject.GetValue("Type", StringComparison.OrdinalIgnoreCase)?.Value<string>();

            var type = (SensorTypes)Enum.Parse(typeof(SensorTypes), jType!, ignoreCase: true);
            // Sensor types with no extra fields map to the base SensorSetting, e.g. a Type of
            // "welldetection" yields a plain SensorSetting. An enum value that is not handled here
            // throws ArgumentOutOfRangeException.
            return type switch
            {
                SensorTypes.TeldedexPlateModule => jObject.ToObject<TeldedexPlateModuleSensorSetting>(),
                SensorTypes.WellDetection => jObject.ToObject<SensorSetting>(),
                SensorTypes.TeldedexPlateSealing => jObject.ToObject<TeldedexPlateSealingSensorSetting>(),
                SensorTypes.TeldedexPlateDrawer => jObject.ToObject<TeldedexPlateDrawerSensorSetting>(),
                SensorTypes.FixtureHeight => jObject.ToObject<SensorSetting>(),
                SensorTypes.TrueFalseSimulator => jObject.ToObject<SensorSetting>(),
                _ => throw new ArgumentOutOfRangeException(nameof(type), "Unsupported sensor type")
            };
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
