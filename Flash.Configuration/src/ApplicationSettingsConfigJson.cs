/*
 * Top-level application settings document made of four required sections, each bound to its own
 * settings class. One missing or null section makes Json.NET reject the whole file.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ApplicationSettingsConfigJson : ConfigJson<ApplicationSettingsConfigJson>
    {
        [JsonProperty(Required = Required.Always, PropertyName="ControlSoftwareSettings")]
        public ControlSoftwareSettings ControlSoftwareSettings { get; set; }

        [JsonProperty(Required = Required.Always)]
        public SoftwareSuiteSettings SoftwareSuite { get; set; }

        [JsonProperty(Required = Required.Always)]
        public SQLiteSettings SQLiteSettings { get; set; }

        [JsonProperty(Required = Required.Always)]
        public SystemRequirementSettings SystemRequirement { get; set; }
    }
}
