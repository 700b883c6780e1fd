/*
 * Holds the current binning mode and level, as returned by ICamera.GetCaptureBinning.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

[ExcludeFromCodeCoverage]
public record ImageBinning
{
    public BinningMode BinningMode { get; set; }

    public uint BinningLevel { get; set; }
}
