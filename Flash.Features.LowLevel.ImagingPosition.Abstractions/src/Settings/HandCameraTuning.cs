using System.Collections.Generic;
using System.Linq;
using Flash.Common.Configuration;
using Flash.Common.Coordinate;

namespace Flash.Features.LowLevel.ImagingPosition.Abstractions.Settings;

/// <summary>
/// Hand positions taught at the calibration plate's corner wells, beside the wells' positions on the plate;
/// the imaging position is computed from these pairs.
/// </summary>
public class HandCameraTuning : ConfigJson<HandCameraTuning>
{
    public Dictionary<WellCorner, HandCameraTuningCorner> WellCorners { get; set; } = new();

    public override string ToString() =>
        string.Join("; ", WellCorners.Select(c => $"{c.Key}: {c.Value}"));
}
