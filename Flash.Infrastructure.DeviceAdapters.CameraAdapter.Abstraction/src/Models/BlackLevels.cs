/*
 * Holds the black-level readings of a camera as an immutable record: a combined value, raw analog
 * and digital counts, and converted analog and digital levels.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

[ExcludeFromCodeCoverage]
public record BlackLevels
{
    public double BlackLevel { get; init; }

    public int AnalogBlackLevelRaw { get; init; }

    public int DigitalBlackLevelRaw { get; init; }

    /// <summary>
    /// NaN marks a converted level that was never set, while the other members default to zero.
    /// </summary>
    public double AnalogBlackLevel { get; init; } = double.NaN;

    public double DigitalBlackLevel { get; init; } = double.NaN;

    /// <summary>
    /// Lists every member for logs.
    /// </summary>
    public override string ToString() =>
        $"{nameof(BlackLevels)} record: {{BlackLevel={BlackLevel}, AnalogBlackLevelRaw={AnalogBlackLevelRaw}, DigitalBlackLevelRaw={DigitalBlackLevelRaw}, AnalogBlackLevel={AnalogBlackLevel}, DigitalBlackLevel={DigitalBlackLevel}}}";
}
