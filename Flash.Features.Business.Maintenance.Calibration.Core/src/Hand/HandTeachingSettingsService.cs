/*
 * Holds every hand teaching settings entry from the cache, keyed by config cache key, and applies
 * one Z offset to all of them before saving each to its own config file.
 * ApplyNewSearchStartPositionOffsetZ changes only the objects in memory, and SaveAllSettings must
 * follow for the change to be written.
 */
using Flash.DataModel.MechanicalTeaching;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand
{
    public class HandTeachingSettingsService : IHandTeachingSettingsService
    {
        private const int ROUNDING_LEVEL = 2;

        private readonly IConfigFileSaver _configFileSaver;

        private readonly IDictionary<ConfigCacheKey, HandTeachingSettings> _handTeachingSettingsDictionary;

        public HandTeachingSettingsService(ICacheService cacheService, IConfigFileSaver configFileSaver)
        {
            _configFileSaver = configFileSaver;
            _handTeachingSettingsDictionary = cacheService.GetAllHandTeachingSettings();
        }

        public void ApplyNewSearchStartPositionOffsetZ(HandTeachingOffset settings)
        {
            foreach (var handTeachingSettings in _handTeachingSettingsDictionary.Values)
            {
                // Every entry gets the same Z rounded to two decimals, for example 1.236 becomes
                // 1.24.
                handTeachingSettings.SearchStartPositionOffset.Z = Math.Round(settings.Z, ROUNDING_LEVEL);
            }
        }

        public void SaveAllSettings()
        {
            foreach (var (key, handTeachingSettings) in _handTeachingSettingsDictionary)
            {
                _configFileSaver.Save(handTeachingSettings, key);
            }
        }
    }
}
