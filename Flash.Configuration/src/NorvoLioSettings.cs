/*
 * Holds settings read from JSON through ConfigJson, mixing keys that must be present with keys
 * that fall back to a default. Properties marked Required.Always make Newtonsoft throw when the
 * key is absent, while DefaultValueHandling.Populate fills a missing key from the DefaultValue
 * attribute.
 */
using System.ComponentModel;
using Flash.Common.Configuration;
using Flash.DataModel.Norvolio.Enums;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class NorvoLioSettings : ConfigJson<NorvoLioSettings>
    {
        /// <summary>
        /// With Populate, a missing key becomes 0.3 and a missing threshold below becomes 0.8; the
        /// JSON value wins whenever it is present.
        /// </summary>
        [DefaultValue(0.3)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public decimal LogRolloverPercentageOfRemoving { get; set; }

        [DefaultValue(0.8)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public decimal LogRolloverPercentageThresholdOfRemoving { get; set; }

        /// <summary>
        /// This key and the next two must appear in the JSON; Required.Always makes a missing one
        /// throw, so the DefaultValue attribute does not stand in for it.
        /// </summary>
        [DefaultValue(5)]
        [JsonProperty(Required = Required.Always)]
        public int CommunicationCheckRetryIntervalInSeconds { get; set; }

        [DefaultValue(15)]
        [JsonProperty(Required = Required.Always)]
        public int MasterUrlCommunicationCheckIntervalInSeconds { get; set; }

        [DefaultValue(300)]
        [JsonProperty(Required = Required.Always)]
        public int MasterUrlCommunicationCheckTimeoutInSeconds { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int HttpPortNumber { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int HttpsPortNumber { get; set; }

        [DefaultValue(30)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int LogRolloverDaysToLive { get; set; }

        [DefaultValue(365)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int UsersCacheDaysToLive { get; set; }

        /// <summary>
        /// Stored as a plain int; the default is the bitwise OR of two LogRolloverPolicyFlags
        /// members, so the number holds flag bits rather than a single choice.
        /// </summary>
        [DefaultValue(LogRolloverPolicyFlags.AffectHardwareDiagnostic | LogRolloverPolicyFlags.AffectInstrumentFunction)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int LogRolloverPolicy { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int MasterUrlHttpPortNumber { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int MasterUrlHttpsPortNumber { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int PasswordExpirationInDays { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int RequestTimeoutInSeconds { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int StatusUpdaterIntervalInSeconds { get; set; }

        [DefaultValue(200)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public long LogRolloverAllocatedMemory { get; set; }

        /// <summary>
        /// Strings marked Required.Always also throw on an explicit null value, not only on an
        /// absent key.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string ClientId { get; set; }
        
        [JsonProperty(Required = Required.Always)]
        public string ClientSecret { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Host { get; set; }
    }
}
