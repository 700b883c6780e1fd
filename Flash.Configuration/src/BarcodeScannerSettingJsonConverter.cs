/*
 * Reads a BarcodeScannerSettings object from JSON by looking at its Type member, then deserializes
 * into the settings class that matches that scanner type. Writing is left to Json.NET's default
 * handling.
 */
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;
using Talbetra.Flash.Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Flash.Configuration
{
    public class BarcodeScannerSettingJsonConverter : JsonConverter
    {
        /// <summary>
        /// With CanWrite false, Json.NET never calls WriteJson and serializes the value itself.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BarcodeScannerSettings);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // The member name is matched ignoring case. If Type is absent, json is null and
            // Enum.Parse throws.
            var json = jObject.GetValue("Type", StringComparison.OrdinalIgnoreCase)?.Value<string>();
            // Parsing ignores case, so "sr32" becomes SR32 and the object is read as a
            // DLMatrix120ScannerSetting. A numeric string such as "99" parses even if no member
            // has that value, and it then lands in the default branch.
            var deserializedType = (BarcodeScannerType)Enum.Parse(typeof(BarcodeScannerType), json, true);
            switch (deserializedType)
            {
                case BarcodeScannerType.ZebraOnDemand:
                case BarcodeScannerType.ZEBRA_SR_1:
                    // ToObject without a serializer argument uses a default serializer, so the
                    // outer serializer's settings are not passed on.
                    return jObject.ToObject<ZebraScannerSetting>();

                case BarcodeScannerType.SR32:
                case BarcodeScannerType.DLMATRIX120:
                    return jObject.ToObject<DLMatrix120ScannerSetting>();

                case BarcodeScannerType.DE21:
                case BarcodeScannerType.DE_2120:
                    return jObject.ToObject<DE2120ScannerSettings>();

                case BarcodeScannerType.ZebraContinuous:
                case BarcodeScannerType.OrchestraFsi:
                case BarcodeScannerType.SR_FAKE_XML:
                case BarcodeScannerType.KY_BL660M:
                   return jObject.ToObject<BarcodeScannerSettings>();

                default:
                    throw new ArgumentOutOfRangeException("type", $"Unsupported scanner type");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
