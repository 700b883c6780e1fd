/*
 * Typed device settings like DeviceSettings<T>, but without the struct constraint. Type is
 * required and written second.
 */
using Newtonsoft.Json;

namespace Flash.Common.Configuration.Device
{
    public abstract class DeviceWithTypeSettings<TDeviceType> : DeviceSettings
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty(Required = Required.Always, Order = -98)]
        public TDeviceType Type { get; set; }
    }
}
