/*
 * Required control-software options: a remote-access flag, three durations in seconds, two port
 * numbers and an instrument config path. Each must appear in the JSON, and none has a default.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ControlSoftwareSettings
    {
        [JsonProperty(Required = Required.Always)]
        public bool RemoteAccess { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int ShutdownTimeoutInSeconds { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int SignalRKeepAliveInSeconds { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int SystemStatusLoggingTimeIntervalInSeconds { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int WebServicePort { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int WebSocketPort { get; set; }
        [JsonProperty(Required = Required.Always)]
        public string InstrumentConfigPath { get; set; }
    }
}
