/*
 * Device settings that also require a DeviceId, and a typed variant that adds a required enum
 * Type. Their orders write Name first, Type second and DeviceId third.
 */
using Newtonsoft.Json;

namespace Flash.Common.Configuration.Device
{
    public abstract class DeviceWithIDSettings : DeviceSettings
    {
        [JsonProperty(Required = Required.Always, Order = -97)]
        public string DeviceId { get; set; }
    }

    public abstract class DeviceWithTypeAndIDSettings<TDeviceType> : DeviceWithIDSettings
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty(Required = Required.Always, Order = -98)]
        public TDeviceType Type { get; set; }
    }
}
