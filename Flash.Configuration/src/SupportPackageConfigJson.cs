/*
 * Holds support package settings: the export name, zip file name format, file pattern and zip path
 * must be present, while the other keys are optional.
 */
using System.ComponentModel;
using Flash.Common.Configuration;
using Flash.Configuration.Config;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class SupportPackageConfigJson : ConfigJson<SupportPackageConfigJson>
    {
        /// <summary>
        /// Required.Default lets this key be absent or null without an error.
        /// </summary>
        [DefaultValue(3000)]
        [JsonProperty(Required = Required.Default)]
        public int PingFrequency { get; set; }

        [DefaultValue(20)]
        [JsonProperty(Required = Required.Default)]
        public int TimeForPackageSavingInSeconds { get; set; }

        [DefaultValue(1)]
        [JsonProperty(Required = Required.Default)]
        public int UploadFrequency { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string ExportedName { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string FileNameFormatZip { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string FilePattern { get; set; }

        /// <summary>
        /// A .NET custom date format: month, day, year, 24-hour time and five fractional second
        /// digits; the slash and colon take the current culture's separators.
        /// </summary>
        [DefaultValue("MM/d/yyyy HH:mm:ss.fffff")]
        [JsonProperty(Required = Required.Default)]
        public string SuiteAdapterDateFormat { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string ZipFilePath { get; set; }
    }
}
