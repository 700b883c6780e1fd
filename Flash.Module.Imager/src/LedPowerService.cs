/*
 * Reads the per-filter LED currents stored in the module EEPROM and converts each one to a
 * percentage of the light source's maximum current. Both public dictionaries are built together on
 * first access to either property and then cached. The EEPROM is read once per instance. If a read
 * throws, nothing is cached and the next access reads again.
 */
using Flash.Driver.Memory;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;
using Flash.DataModel.Profile;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Module.Imager;

internal class LedPowerService : ILedPowerService
{
    private readonly IEepromMemory _eepromMemory;
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;

    private IReadOnlyDictionary<OpticalFilter, double>? _eepromRecommendedLedCurrents;
    private IReadOnlyDictionary<OpticalFilter, double>? _eepromRecommendedLedPower;

    public LedPowerService(
        IEepromMemory eepromMemory,
        ICacheService cacheService,
        ICSWLogger logger)
    {
        _eepromMemory = eepromMemory;
        _cacheService = cacheService;
        _logger = logger;
    }

    public IReadOnlyDictionary<OpticalFilter, double> EepromRelativeLedPower =>
         _eepromRecommendedLedPower ?? BuildEepromLedCurrentsDictionary().Powers;

    public IReadOnlyDictionary<OpticalFilter, double> EepromLedCurrents =>
         _eepromRecommendedLedCurrents ?? BuildEepromLedCurrentsDictionary().Currents;

    /// <summary>
    /// Read from the cached module settings on every use rather than captured at construction.
    /// </summary>
    private double MaximumCurrentLightSourcePower =>
         _cacheService.GetImagerModuleSettings().IlluminationSetting.LightSource.Power
            .MaxCurrent;

    private (IReadOnlyDictionary<OpticalFilter, double> Currents, IReadOnlyDictionary<OpticalFilter, double> Powers)
        BuildEepromLedCurrentsDictionary()
    {
        // Every OpticalFilter value except None gets an entry, in enum order.
        var opticalFilters = Enum
            .GetValues<OpticalFilter>()
            .Where(f => f != OpticalFilter.None)
            .ToArray();

        var ledCurrents = new Dictionary<OpticalFilter, double>();
        var eepromLedPowers = new Dictionary<OpticalFilter, double>();

        foreach (var filter in opticalFilters)
        {
            // Each filter's word sits at an EEPROM address offset by the filter's numeric enum
            // value. The 32-bit word holds the bits of a single-precision float, so it is
            // reinterpreted byte for byte instead of converted numerically.
            var eepromReadUIntCurrent = _eepromMemory.ReadUInt(5 + (int)filter);

            var eepromReadUIntBuffer = BitConverter.GetBytes(eepromReadUIntCurrent);

            ledCurrents.Add(filter, BitConverter.ToSingle(eepromReadUIntBuffer, 0));
            // Power is the current as a percentage of MaxCurrent, rounded to two decimals. For
            // example, 0.75 with a MaxCurrent of 1.5 gives 50.
            eepromLedPowers.Add(filter, Math.Round(100 * BitConverter.ToSingle(eepromReadUIntBuffer, 0) / MaximumCurrentLightSourcePower, 2));
        }

        // Both caches are assigned only after every filter has been read, so a partial read never
        // leaves one dictionary cached without the other.
        _eepromRecommendedLedCurrents = new System.Collections.ObjectModel.ReadOnlyDictionary<OpticalFilter, double>(ledCurrents);
        _eepromRecommendedLedPower = new System.Collections.ObjectModel.ReadOnlyDictionary<OpticalFilter, double>(eepromLedPowers);
        _logger.LogInfo($"Values of LED currents (powers%) read from the imager module: " +
                        $"{string.Join(", ", ledCurrents.Select(keyValuePair => $"{keyValuePair.Key}: {keyValuePair.Value:F}({eepromLedPowers[keyValuePair.Key]:F}%)"))}.");

        return (_eepromRecommendedLedCurrents, _eepromRecommendedLedPower);
    }
}
