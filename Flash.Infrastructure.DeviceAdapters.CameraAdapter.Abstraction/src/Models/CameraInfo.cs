/*
 * Collects a camera's settings, identity and health in a mutable snapshot, as returned by
 * ICamera.GetCameraInformation. It groups the binning, black-level and sharpening records with
 * device strings and readings.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

[ExcludeFromCodeCoverage]
public record CameraInfo
{
    public double Gamma { get; set; }

    /// <summary>
    /// The nested records and strings are nullable, so any of them may be left unset.
    /// </summary>
    public ImageBinning? Binning { get; set; }

    public BlackLevels? BlackLevels { get; set; }

    public Sharpening? Sharpening { get; set; }

    public string? DeviceSerialNumber { get; set; }

    public string? DeviceVendorName { get; set; }

    public string? DeviceFirmwareVersion { get; set; }

    public string? SensorDescription { get; set; }

    public string? DeviceModelName { get; set; }

    public double DeviceTemperature { get; set; }

    public uint DeviceUptime { get; set; }

    public double PowerSupplyVoltage { get; set; }
}
