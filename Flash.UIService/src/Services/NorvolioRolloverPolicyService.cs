/*
 * Keeps the remote log rollover policy in line with the cached settings. The service reads the
 * current policy, builds the expected one from the settings, and sends it only when any compared
 * field differs. Failures are logged and never reach the caller.
 */
using System;
using System.Threading.Tasks;
using Flash.Configuration;
using Flash.DataModel.Norvolio.Enums;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Services
{
    public interface INorvolioRolloverPolicyService
    {
        Task UpdateRolloverPolicyIfNeededAsync();
    }

    public class NorvolioRolloverPolicyService : INorvolioRolloverPolicyService
    {
        private readonly ICSWLogger _logger;

        private readonly INorvoLioConfigurationService _identityConfigurationService;

        private readonly NorvoLioSettings _norvolioSettings;

        public NorvolioRolloverPolicyService(ICSWLogger logger,
                                                INorvoLioConfigurationService identityConfigurationService,
                                                ICacheService cacheService)
        {
            _logger                     = logger;
            _identityConfigurationService = identityConfigurationService;
            // The settings are read once here, so later cache changes are not seen by this
            // instance.
            _norvolioSettings        = cacheService.GetNorvoLioSettingsConfigJson();
        } 
        
        public async Task UpdateRolloverPolicyIfNeededAsync()
        {
            try
            {
                var actualRolloverPolicy = await _identityConfigurationService.GetRolloverPoliciesAsync();

                var expectedRolloverPolicy = new LogRolloverPolicy
                {
                    AllocatedMemory           = _norvolioSettings.LogRolloverAllocatedMemory * 1024L * 1024L,
                    RolloverPolicy            = (LogRolloverPolicyFlags)_norvolioSettings.LogRolloverPolicy,
                    PercentageOfRemoving      = _norvolioSettings.LogRolloverPercentageOfRemoving,
                    PercentageThresholdOfRemoving = _norvolioSettings.LogRolloverPercentageThresholdOfRemoving,
                    DaysToLive                = _norvolioSettings.LogRolloverDaysToLive
                };

                // A null remote policy counts as different, so the expected policy is sent.
                // Otherwise all five fields must match for the call to be skipped.
                if (!(actualRolloverPolicy is not null
                      && actualRolloverPolicy.AllocatedMemory == expectedRolloverPolicy.AllocatedMemory
                      && actualRolloverPolicy.RolloverPolicy == expectedRolloverPolicy.RolloverPolicy
                      && actualRolloverPolicy.PercentageOfRemoving == expectedRolloverPolicy.PercentageOfRemoving
                      && actualRolloverPolicy.PercentageThresholdOfRemoving == expectedRolloverPolicy.PercentageThresholdOfRemoving
                      && actualRolloverPolicy.DaysToLive == expectedRolloverPolicy.DaysToLive))
                {
                    _logger.LogInfo("Norvolio Log Rollover configuration changed. Starting synchronization.");
                    await _identityConfigurationService.SetRolloverPolicyAsync(expectedRolloverPolicy);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Update rollover policy failed.", ex);
            }
        }
    }
}
