/*
 * Holds the configuration for one camera, deserialized from JSON on top of a DeviceSettings base
 * keyed by CameraTypes. The first five values are required, and deserialization fails without
 * them; the rest carry defaults.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Flash.Common.Configuration.Device;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Newtonsoft.Json;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;

public class CameraSettings : DeviceSettings<CameraTypes>
{
    [JsonProperty(Required = Required.Always)]
    public List<CameraInitParameter> InitParameters { get; set; } = null!;

    [JsonProperty(Required = Required.Always)]
    public int BitPerPixel { get; set; }

    [JsonProperty(Required = Required.Always)]
    public int MaxHeight { get; set; }

    [JsonProperty(Required = Required.Always)]
    public int MaxWidth { get; set; }

    [JsonProperty(Required = Required.Always)]
    public int ParameterTimeout { get; set; }

    /// <summary>
    /// This value and the next have no Populate handling, so an absent value gets its default only
    /// if the serializer settings populate defaults; otherwise it stays 0.
    /// </summary>
    [DefaultValue(90000)]
    public int InitConnectTimeoutMilliseconds { get; set; }

    [DefaultValue(2000)]
    public int RetryConnectionMilliseconds { get; set; }

    [DefaultValue(2000)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int GrabImageTimeout { get; set; }

    /// <summary>
    /// By default the TCP endpoint is the local loopback address on port 30823.
    /// </summary>
    [DefaultValue(30823)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int TCPServerPort { get; set; }

    [DefaultValue("127.0.0.1")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public string? TCPServerIP { get; set; }

    [DefaultValue("spincameraapp")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public string? TCPServiceName { get; set; }
}
