/*
 * Base settings for a device in JSON. Name is always written first, and the generic variant adds a
 * required enum Type, written by name in second place.
 */
using Newtonsoft.Json;

namespace Flash.Common.Configuration.Device
{
    public abstract class DeviceSettings
    {
        [JsonProperty(Order = -99)]
        public string Name { get; set; }
    }

    public abstract class DeviceSettings<TDeviceType> : DeviceSettings where TDeviceType: struct
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty(Required = Required.Always, Order = -98)]
        public TDeviceType Type { get; set; }
    }
}
