using Newtonsoft.Json;

namespace Flash.Features.LowLevel.AutoFocus.Abstractions.Settings;

/// <summary>
/// How the auto focus searches the focus along Z.
/// </summary>
public class AFSearchSetting
{
    [JsonProperty(Required = Required.Always)]
    public ProgressiveSearchSettings ProgressiveSearch { get; init; }

    [JsonProperty(Required = Required.Always)]
    public SearchInRangeSettings SearchInRange { get; init; }
}
