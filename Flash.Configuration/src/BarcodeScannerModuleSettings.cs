/*
 * Module settings for a barcode scanner whose ScannerSetting is built by a converter that switches
 * on the scanner type. CreatePartialInstance returns an instance holding the latching error,
 * module ID, scanner setting and override flag.
 */
using Flash.Common.Configuration;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;
using Newtonsoft.Json;
using Required = Newtonsoft.Json.Required;

namespace Flash.Configuration
{
    public class BarcodeScannerModuleSettings : ModuleConfigJson<BarcodeScannerModuleSettings>
    {
        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(BarcodeScannerSettingJsonConverter))]
        public BarcodeScannerSettings ScannerSetting { get; set; }

        /// <summary>
        /// Not required, so it is 0 when the JSON omits it.
        /// </summary>
        public int LatchingError { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int ModuleID { get; set; }

        public override BarcodeScannerModuleSettings CreatePartialInstance()
        {
            var baseSetting = new BarcodeScannerModuleSettings
            {
                LatchingError = this.LatchingError,
                ModuleID = this.ModuleID,
                ScannerSetting = this.ScannerSetting
            };
            // The override flag has its own setter, so it is carried over here rather than in the
            // initializer.
            baseSetting.SetCanOverrideFile(CanOverrideFile);

            return baseSetting;
        }
    }
}
