/*
 * Pushes the users-cache lifetime from the cached NorvoLio settings to the service through
 * SetUsersCacheAsync on the configuration service. The settings are read once, in the constructor.
 * ExtendUsersCachePolicyAsync logs any exception from the call instead of rethrowing it.
 */
using System;
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.NorvoLio.Client.Services
{
    public class NorvoLioUsersCachePolicyService : INorvoLioUsersCachePolicyService
    {
        private readonly ICSWLogger _logger;
        private readonly INorvoLioConfigurationService _identityConfigurationService;
        private readonly Configuration.NorvoLioSettings _norvolioSettings;

        public NorvoLioUsersCachePolicyService(ICSWLogger logger,
            INorvoLioConfigurationService identityConfigurationService,
            ICacheService cacheService)
        {
            _logger = logger;
            _identityConfigurationService = identityConfigurationService;
            _norvolioSettings = cacheService.GetNorvoLioSettingsConfigJson();
        }
        public async Task ExtendUsersCachePolicyAsync()
        {
            try
            {
                var result =
                    await _identityConfigurationService.SetUsersCacheAsync(_norvolioSettings.UsersCacheDaysToLive);

                _logger.LogInfo(
                    $"Norvolio set Users Cache to {_norvolioSettings.UsersCacheDaysToLive} days.");
            }
            catch (Exception ex)
            {
                // This catches exceptions from the token store or the HTTP transport, which
                // SetUsersCacheAsync lets through.
                _logger.LogError("Extend users cache policy failed.", ex);
            }
        }
    }
}
