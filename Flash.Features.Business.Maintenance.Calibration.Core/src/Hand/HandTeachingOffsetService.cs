/*
 * Keeps one HandTeachingOffset taken from the cache at construction. SetSettings copies Z, Y, X1
 * and X2 into it, and SaveSettings writes it back to the cache and then to its config file.
 * Changes stay unsaved until SaveSettings is called, whether they come through SetSettings or
 * through the instance GetSettings returns.
 */
using Flash.DataModel.MechanicalTeaching;
using Flash.Storages.Cache.Abstractions;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand
{
    public class HandTeachingOffsetService
    {
        private readonly HandTeachingOffset _handTeachingOffset;
        private readonly ICacheService _cacheService;
        private readonly IConfigFileSaver _configFileSaver;

        public HandTeachingOffsetService(
            ICacheService cacheService,
            IConfigFileSaver configFileSaver)
        {
            _cacheService = cacheService;
            _configFileSaver = configFileSaver;
            _handTeachingOffset = _cacheService.GetConfigCacheItem<HandTeachingOffset>(ConfigCacheKey.HandTeachingOffset);
        }

        public HandTeachingOffset GetSettings() => _handTeachingOffset;

        public void SaveSettings()
        {
            _cacheService.SetConfigCacheItem(ConfigCacheKey.HandTeachingOffset, _handTeachingOffset);
            _configFileSaver.Save(_handTeachingOffset, ConfigCacheKey.HandTeachingOffset);
        }

        /// <summary>
        /// Copies values instead of keeping settings, so references already returned by GetSettings
        /// see the update.
        /// </summary>
        public void SetSettings(HandTeachingOffset settings)
        {
            _handTeachingOffset.Z = settings.Z;
            _handTeachingOffset.Y = settings.Y;
            _handTeachingOffset.X1 = settings.X1;
            _handTeachingOffset.X2 = settings.X2;
        }
    }
}
