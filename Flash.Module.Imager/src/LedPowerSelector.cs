/*
 * Chooses one LED power percentage per optical filter. The value comes either from the module's
 * EEPROM calibration, through ILedPowerService, or from one value in the configuration.
 * GetOptimalLedPowers uses the EEPROM values only when the capture settings don't force the
 * configuration value and IsImagerWasCalibrated judges the stored currents usable. That judgement
 * is cached after the first successful read. The chosen source and all values are logged on every
 * call.
 */
using Flash.DataModel.Profile;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Module.Imager
{
    internal class LedPowerSelector : ILedPowerSelector
    {
        private readonly ICacheService _cacheService;
        private readonly ILedPowerService _ledPowerService;
        private readonly ICSWLogger _logger;

        /// <summary>
        /// Null until the EEPROM currents have been read successfully, then the cached verdict. A
        /// failed read leaves it null, so the next call tries again.
        /// </summary>
        private bool? _isEepromLedCurrentsReliable;

        public LedPowerSelector(
            ICacheService cacheService,
            ILedPowerService ledPowerService,
            ICSWLogger logger)
        {
            _cacheService = cacheService;
            _ledPowerService = ledPowerService;
            _logger = logger;
        }

        public IReadOnlyDictionary<OpticalFilter, double> GetOptimalLedPowers(IReadOnlyCollection<OpticalFilter> opticalFilters)
        {
            string powerSource;
            var ledOptimalPowers = new Dictionary<OpticalFilter, double>();
            var captureSetting = _cacheService.GetImagingSettings().CaptureSetting;

            if (captureSetting.AlwaysUseLedPowerFromConfigFile == false && IsImagerWasCalibrated())
            {
                // Every requested filter must have an EEPROM entry. If one is missing, the call
                // throws and names the missing filters instead of mixing the two sources.
                if (opticalFilters.Any(opticalFilter => !_ledPowerService.EepromRelativeLedPower.ContainsKey(opticalFilter)))
                {
                    throw new InvalidOperationException("Imager doesn't provide LED current for: " +
                                                        string.Join(", ", opticalFilters
                                                            .Where(c => !_ledPowerService.EepromRelativeLedPower.ContainsKey(c))));
                }

                powerSource = "the imager memory";
                foreach (var opticalFilter in opticalFilters)
                {
                    ledOptimalPowers.Add(opticalFilter, _ledPowerService.EepromRelativeLedPower[opticalFilter]);
                }
            }
            else
            {
                // In this branch every filter gets the same IlluminationPower value. For example,
                // two filters with a configured power of 40 both map to 40.
                powerSource = $"CSW configuration ({nameof(captureSetting.AlwaysUseLedPowerFromConfigFile)}: {captureSetting.AlwaysUseLedPowerFromConfigFile})";

                var cswPower = captureSetting.IlluminationPower;
                foreach (var opticalFilter in opticalFilters)
                {
                    ledOptimalPowers.Add(opticalFilter, cswPower);
                }
            }

            _logger.LogInfo($"Using LED powers from {powerSource}: {string.Join(", ", ledOptimalPowers.Select(lc => $"{lc.Key}: {lc.Value}%"))}.");
            // Wrapped so that callers can't change the returned mapping.
            IReadOnlyDictionary<OpticalFilter, double> readOnlyDictionary = new System.Collections.ObjectModel.ReadOnlyDictionary<OpticalFilter, double>(ledOptimalPowers);
            return readOnlyDictionary;
        }

        /// <summary>
        /// Treats the stored currents as a calibration only when at least one of them differs from
        /// the first by more than 0.001. For example, 1.2, 1.2, 1.2 gives false and 1.2, 1.5 gives
        /// true. Zero or one entries give false, because Skip(1) leaves nothing to compare.
        /// </summary>
        private bool IsImagerWasCalibrated()
        {
            if (_isEepromLedCurrentsReliable.HasValue)
            {
                return _isEepromLedCurrentsReliable.Value;
            }

            try
            {
                var currentsForAllChannels = _ledPowerService.EepromLedCurrents
                    .Select(power => power.Value)
                    .ToArray();

                _isEepromLedCurrentsReliable = currentsForAllChannels
                    .Skip(1)
                    .Any(c => Math.Abs(currentsForAllChannels.First() - c) > 0.001);
                return _isEepromLedCurrentsReliable.Value;
            }
            catch (Exception e)
            {
                // A read failure is logged and reported as uncalibrated, which sends the caller to
                // the configuration branch.
                _logger.LogWarn($"Unable to read LED currents configuration from imager: {e}.");
            }

            return false;
        }
    }
}
