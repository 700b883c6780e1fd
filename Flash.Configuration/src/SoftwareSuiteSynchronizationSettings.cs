/*
 * Retry, timeout and time-sync options for synchronization. Four members are required, and the
 * rest carry default values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace Flash.Configuration
{
    public class SoftwareSuiteSynchronizationSettings
    {
        [JsonProperty(Required = Required.Always)]
        public int ConnectionTimeoutInSeconds { get; set; }

        /// <summary>
        /// [DefaultValue] alone does not make Json.NET fill a missing member, so 1 is used only if
        /// the serializer populates defaults; otherwise the value stays 0.
        /// </summary>
        [DefaultValue(1)]
        public int MaxEntries { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int MaxRetryNumber { get; set; }

        [DefaultValue(3)]
        public int MaxSuiteApiRetryNumber { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int PingPeriodBeforeRetry { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int SleepPeriodBeforeRetry { get; set; }

        /// <summary>
        /// Populate sets 1 when this member is missing, and 8080 for the port below.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(1)]
        public int TimeSynchronizationIntervalInMinutes { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(8080)]
        public int TimeSynchronizationPort { get; set; }
    }
}
