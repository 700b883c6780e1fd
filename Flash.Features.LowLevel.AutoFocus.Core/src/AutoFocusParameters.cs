/*
 * Gives the autofocus code its channel, capture, search and save settings. Each property reaches
 * into the imaging settings held in the cache. Nothing is stored here, so every read reflects
 * whatever the cache holds at that moment.
 */
using Flash.Configuration;
using Flash.Features.LowLevel.AutoFocus.Abstractions.Settings;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.LowLevel.AutoFocus.Core;

public class AutoFocusParameters
{
    private readonly ICacheService _cache;

    public AutoFocusParameters(ICacheService cache)
    {
        _cache = cache;
    }

    /// <summary>
    /// The settings are fetched again on each property access, so two reads can see different
    /// values if the cache changes between them.
    /// </summary>
    private AFSettings AFSettings => _cache.GetImagingSettings().AFSettings;

    public OpticalFilterPair AFChannel => AFSettings.AFChannel;
    public Binning Binning => AFSettings.AFCapture.Binning;
    public RotationFlag RotationFlag => AFSettings.AFCapture.RotationFlag;
    /// <summary>
    /// The exposure time and gain are narrowed to float when they are read.
    /// </summary>
    public float ExposureTime => (float) AFSettings.AFCapture.ExposureTime;
    public float Gain => (float) AFSettings.AFCapture.Gain;
    public double IlluminationPower => AFSettings.AFCapture.IlluminationPower;
    public bool SaveToDisk => AFSettings.AFCapture.SaveToDisk;
    public string SaveDirectory => AFSettings.AFCapture.SaveDirectory;

    private AFSearchSetting AFSearchSetting
        => AFSettings.AFSearch;

    public ProgressiveSearchSettings ProgressiveSearch => AFSearchSetting.ProgressiveSearch;
    public SearchInRangeSettings SearchInRange => AFSearchSetting.SearchInRange;

    public string SaveFormat => AFSettings.AFCapture.SaveFormat;
}
