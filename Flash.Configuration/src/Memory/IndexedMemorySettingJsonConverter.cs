/*
 * Reads JSON into memory settings by type. The "Type" property, whose name and value are both
 * matched case-insensitively, picks EEPROMSimulatorSetting or EEPROMSetting. CanConvert accepts
 * only SensorSetting as the declared type. Because CanWrite is false, serialization skips this
 * converter and WriteJson is not used.
 */
using System;
using Talbetra.Flash.Driver.Memory;
using Talbetra.Flash.Driver.Sensor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flash.Configuration.Memory;
public class IndexedMemorySettingJsonConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(SensorSetting);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, Object? existingValue, JsonSerializer serializer)
    {
        JObject jObject = JObject.Load(reader);
        var typeString = (string)jObject.GetValue("Type", StringComparison.OrdinalIgnoreCase);
        // Enum.Parse throws if "Type" is missing or does not name an IndexedMemoryTypes member.
        IndexedMemoryTypes type = (IndexedMemoryTypes)Enum.Parse(typeof(IndexedMemoryTypes), typeString, true);
        switch(type)
        {
            case IndexedMemoryTypes.SIMULATOR:
                return jObject.ToObject<EEPROMSimulatorSetting>();
            case IndexedMemoryTypes.EEPROM:
                return jObject.ToObject<EEPROMSetting>();
            default:
                // Any parsed member other than SIMULATOR or EEPROM ends up here.
                throw new ArgumentOutOfRangeException("type", "Unsupported sensor type");
        }
    }

    public override void WriteJson(JsonWriter writer, Object? value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
