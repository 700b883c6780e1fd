using Newtonsoft.Json;

namespace Flash.Storages.PlateStore.Core;

/// <summary>
/// Time estimates
/// </summary>
/// <param name="PlateUuid">UUID of the plate</param>
/// <param name="Barcode">Barcode of the plate</param>
/// <param name="RemainingTime">Remaining plate time</param>
/// <param name="Progress">Progress of the run</param>
public record PlateProgress(
    [property: JsonProperty("plateUuid")]
    string PlateUuid,
    [property: JsonProperty("barcode")]
    string Barcode,
    [property: JsonProperty("remainingTime")]
    int RemainingTime,
    [property: JsonProperty("progress")]
    float Progress);
