/*
 * Brings NorvoLio's master URL in line with a request built from the current setup. For the hosts
 * "localhost" and "simulation", the master URL is cleared instead and the sync reports false. For
 * any other host, it retries setting the URL at a configured interval until one attempt succeeds
 * or a configured timeout passes. Before each attempt it clears any different host that is already
 * set. The timeout and interval are read from the cached settings once, in the constructor, and
 * stay fixed for the instance's lifetime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flash.DataModel.Norvolio.Enums;
using Flash.NorvoLio.Client.Builders;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.NorvoLio.Client.Services
{
    public class MasterUrlUpdater : IMasterUrlUpdater
    {
        private readonly ICSWLogger _logger;
        private readonly IMasterUrlService _masterUrlService;
        private readonly ISetMasterUrlRequestBuilder _setMasterUrlRequestBuilder;
        private readonly TimeSpan _masterUrlSettingTimeout;
        private readonly TimeSpan _masterUrlSettingInterval;

        public MasterUrlUpdater(IMasterUrlService masterUrlService, ISetMasterUrlRequestBuilder setMasterUrlRequestBuilder, ICacheService cacheService, ICSWLogger logger)
        {
            _masterUrlService = masterUrlService;
            _setMasterUrlRequestBuilder = setMasterUrlRequestBuilder;
            _logger = logger;
            var norvolioSettings = cacheService.GetNorvoLioSettingsConfigJson();
            _masterUrlSettingTimeout = TimeSpan.FromSeconds(norvolioSettings.MasterUrlCommunicationCheckTimeoutInSeconds);
            _masterUrlSettingInterval = TimeSpan.FromSeconds(norvolioSettings.MasterUrlCommunicationCheckIntervalInSeconds);
        }

        /// <summary>
        /// Returns true only when a set attempt succeeded, meaning the master was reported healthy
        /// and trusted. Every exception, including one from the clear path, is logged and turned
        /// into false.
        /// </summary>
        public async Task<bool> SynchronizeAsync()
        {
            try
            {
                var request = _setMasterUrlRequestBuilder.Build();

                if (NeedToClearMasterUrl(request))
                {
                    await _masterUrlService.ClearMasterUrl();
                    _logger.LogInfo($"Suite url is {request.Host}. NorvoLio master Url has been cleared");
                    // Clearing counts as not synchronized, so false is returned even when the
                    // clear worked.
                    return false;
                }

                return await WaitForMasterNorvoLioSetOrTimeout(request);
            }
            catch (Exception ex)
            {
                _logger.LogError("Syncing master url failed", ex);
            }

            return false;
        }

        private bool NeedToClearMasterUrl(SetMasterUrlRequest request)
        {
            // This is an exact match after lowercasing, unlike the substring test in
            // MasterUrlService. "LOCALHOST" matches here, but "localhost:80" does not. A null host
            // would throw, and SynchronizeAsync would turn that into false.
            switch (request.Host.ToLower())
            {
                case "localhost":
                case "simulation":
                    return true;
                default:
                    return false;
            }
        }

        private async Task<bool> WaitForMasterNorvoLioSetOrTimeout(SetMasterUrlRequest request)
        {
            using var cancellationTokenSource = new CancellationTokenSource();
            var masterUrlSetTask = WaitForMasterNorvoLioSet(request, cancellationTokenSource.Token);
            // Races the polling loop against a delay of the full timeout; the shared token stops
            // whichever one loses. For example, a 60 s timeout with a 10 s interval allows roughly
            // six attempts: one at once, then one per tick.
            var completedTask = await Task.WhenAny(masterUrlSetTask, Task.Delay(_masterUrlSettingTimeout, cancellationTokenSource.Token));
            if (completedTask == masterUrlSetTask)
            {
                // Cancelling here stops only the pending delay; the loop has already finished.
                cancellationTokenSource.Cancel();
                return await masterUrlSetTask;
            }

            // The loop notices cancellation at its next tick wait or its next loop check. Its task
            // is not awaited here, so its outcome is ignored.
            cancellationTokenSource.Cancel();
            _logger.LogWarn("Master NorvoLio could not be set");
            return false;
        }

        private async Task<bool> WaitForMasterNorvoLioSet(SetMasterUrlRequest request, CancellationToken cancellationToken)
        {
            // Ticks are counted from the timer's creation, not from the end of each attempt. If an
            // attempt runs longer than the interval, the next wait returns at once instead of
            // queuing several ticks.
            using var timer = new PeriodicTimer(_masterUrlSettingInterval);
            _logger.LogInfo("Waiting for the healthy NorvoLio Master");

            while (!cancellationToken.IsCancellationRequested)
            {
                var currentMasterUrl = await _masterUrlService.GetMasterUrl();
                // Only a non-empty host that differs from the requested one triggers a clear. A
                // null result from a failed read skips the clear and goes straight to the set
                // attempt.
                if (currentMasterUrl != null && !string.IsNullOrEmpty(currentMasterUrl.Host) && currentMasterUrl.Host != request.Host)
                {
                    _logger.LogInfo("Master url changed and will be cleared before running set action");
                    await _masterUrlService.ClearMasterUrl();
                }

                bool masterWasSet = await _masterUrlService.SetMasterUrl(request);

                if (masterWasSet)
                {
                    _logger.LogInfo("NorvoLio master Url has been updated");
                    return true;
                }

                _logger.LogWarn("Master NorvoLio is unhealthy or unavailable");

                await timer.WaitForNextTickAsync(cancellationToken);
            }

            return false;
        }
    }
}
