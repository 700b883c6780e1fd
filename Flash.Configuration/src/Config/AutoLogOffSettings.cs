/*
 * Holds auto log-off settings from JSON: Enabled must be present and non-null, while Hours and
 * Minutes must be present but may be null.
 */
using Newtonsoft.Json;

namespace Flash.Configuration.Config;

public class AutoLogOffSettings
{
    [JsonProperty(Required = Required.Always)]
    public bool? Enabled { get; set; }

    [JsonProperty(Required = Required.AllowNull)]
    public int? Hours { get; set; }
    
    [JsonProperty(Required = Required.AllowNull)]
    public int? Minutes { get; set; }
}
