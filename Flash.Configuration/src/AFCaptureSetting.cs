/*
 * Extends the camera capture settings with three members that the JSON must always supply: whether
 * to save to disk, the target directory and the save format.
 */
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Newtonsoft.Json;
using Required = Newtonsoft.Json.Required;

namespace Flash.Configuration
{
    public class AFCaptureSetting : CaptureSettings
    {
        [JsonProperty(Required = Required.Always)]
        public bool SaveToDisk { get; init; }

        [JsonProperty(Required = Required.Always)]
        public string SaveDirectory { get; init; }

        [JsonProperty(Required = Required.Always)]
        public string SaveFormat { get; init; }
    }
}
