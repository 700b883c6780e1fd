/*
 * Software-suite options. Every member is required except the two Ignore flags, which are false
 * when the JSON omits them.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class SoftwareSuiteSettings
    {
        public bool IgnoreLockApiFailure { get; set; }

        public bool IgnoreRegisterInstrumentApiFailure { get; set; }

        [JsonProperty(Required = Required.Always)]
        public bool Simulation { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int ConnectionCheckLoggingIntervalInSeconds { get; set; }

        [JsonProperty(Required = Required.Always)]
        public SoftwareSuiteSynchronizationSettings Synchronization { get; set; }

        /// <summary>
        /// Both are kept as raw strings; this class does not parse or validate them.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string AcceptVersion { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string DateTimeStringFormat { get; set; }
    }
}
