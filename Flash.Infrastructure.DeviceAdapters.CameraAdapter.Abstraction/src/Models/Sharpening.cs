/*
 * Holds a camera's sharpening state as an immutable record: whether sharpening is on, whether it
 * is automatic, and its value and threshold.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

[ExcludeFromCodeCoverage]
public record Sharpening
{
    public bool IsSharpeningEnable { get; init; }

    public bool IsSharpeningAuto { get; init; }

    public double SharpeningValue { get; init; }

    public double SharpeningThreshold { get; init; }

    /// <summary>
    /// Spells out every member for logs.
    /// </summary>
    public override string ToString() =>
        $"{nameof(Sharpening)} record: {{IsSharpeningEnable={IsSharpeningEnable}, IsSharpeningAuto={IsSharpeningAuto}, SharpeningValue={SharpeningValue}, SharpeningThreshold={SharpeningThreshold}}}";
}
