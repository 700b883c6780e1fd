/*
 * Describes one camera parameter to apply at initialization as three strings, alongside an enum of
 * interface kinds.
 */
using Newtonsoft.Json;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;

public enum CameraInterfaceParam
{
    IInteger,
    IBoolean,
    IEnumeration,
    IFloat,
    IDefault,
    ICommand
}

public class CameraInitParameter
{
    /// <summary>
    /// Required.Always makes deserialization throw when any of these three is missing or null.
    /// </summary>
    [JsonProperty(Required = Required.Always)]
    public string? Interface { get; set; }

    [JsonProperty(Required = Required.Always)]
    public string? Name { get; set; }

    [JsonProperty(Required = Required.Always)]
    public string? Value { get; set; }
}
