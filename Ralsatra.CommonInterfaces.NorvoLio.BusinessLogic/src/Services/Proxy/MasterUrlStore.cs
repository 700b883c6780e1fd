/*
 * Holds the current master server URL and its last health status in the in-memory cache under two
 * fixed keys. SetMasterUrl checks the candidate URL's health with retries and caches the URL only
 * if a check succeeds; otherwise it caches null, so GetMasterUrl then returns null. The status
 * entry is written only on success or on an authentication failure, so unhealthy results leave any
 * earlier status in place. GetMasterUrlStatus falls back to NoStatus when no status has been
 * stored. Both entries are set without expiration options.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class MasterUrlStore : IMasterUrlStore
    {
        /// <summary>
        /// RetryCount sets the maximum number of probes, and RetryTimeout is the delay passed to
        /// Task.Delay after each unhealthy result.
        /// </summary>
        private readonly IOptions<HealthCheck> _healthCheck;
        private readonly ILogger<MasterUrlStore> _logger;
        private readonly IMasterStatusChecker _masterStatusChecker;
        private readonly IMemoryCache _memoryCache;
        private const string MASTER_SERVER_URL = "master-server-url";
        private const string MASTER_SERVER_URL_STATUS = "master-server-url-status";

        public MasterUrlStore(
            ILogger<MasterUrlStore> logger,
            IMemoryCache memoryCache,
            IMasterStatusChecker masterStatusChecker,
            IOptions<HealthCheck> healthCheck)
        {
            _logger = logger;
            _memoryCache = memoryCache;
            _masterStatusChecker = masterStatusChecker;
            _healthCheck = healthCheck;
        }

        public string? GetMasterUrl()
        {
            // A missing entry leaves url at null, so "never set" and "cleared" read the same way.
            _memoryCache.TryGetValue(MASTER_SERVER_URL, out string url);
            
            return url;
        }

        public MasterUrlStatus GetMasterUrlStatus()
        {
            if (!_memoryCache.TryGetValue(MASTER_SERVER_URL_STATUS, out MasterUrlStatus masterUrlStatus))
            {
                return MasterUrlStatus.NoStatus;
            }

            return masterUrlStatus;
        }

        /// <summary>
        /// Returns null when the URL is null or empty, since no probe is made. Returns true after a
        /// healthy probe, and false when every probe was unhealthy or an authentication failure
        /// occurred. With RetryCount 0 the loop never runs, so isHealthy stays null and null is
        /// cached even for a non-empty URL. Example: RetryCount 3 with probes false, false, true
        /// gives two delays, then caches the URL with ValidStatus and returns true.
        /// </summary>
        public async Task<bool?> SetMasterUrl(string? masterUrl)
        {
            //Prevent getting health check response from the Master Identity if there is no url. 
            bool? isHealthy = null;
            var url = masterUrl;
            if (!string.IsNullOrEmpty(masterUrl))
            {
                for (var i = 0; i < _healthCheck.Value.RetryCount; i++)
                {
                    try
                    {
                        isHealthy = await _masterStatusChecker.IsMasterHealthy(masterUrl);

                        if (!isHealthy.Value)
                        {
                            _logger.LogWarning($"Master server (url: '{masterUrl}') is not healthy");
                            url = null;
                            // The delay follows every unhealthy result, including the last one, so
                            // a run where all probes fail waits RetryCount times before returning.
                            await Task.Delay(_healthCheck.Value.RetryTimeout);

                            continue;
                        }

                        url = masterUrl;
                        SetCachedServerUrlStatus(MasterUrlStatus.ValidStatus);

                        break;
                    }
                    catch (OperationException exception)
                    {
                        // An authentication failure stops retrying at once. The inner exception is
                        // stored in the status so it can be reported later.
                        SetCachedServerUrlStatus(MasterUrlStatus.InvalidStatus(exception.InnerException));
                        url = null;
                        isHealthy = false;

                        break;
                    }
                }
            }

            // Runs on every path, so an empty URL or a failed check replaces any previously cached
            // URL with null.
            SetCachedServerUrl(url);

            return isHealthy;
        }

        private void SetCachedServerUrl(string? masterServerUrl)
        {
            // Skips the cache write when the value is unchanged. For example, a null argument with
            // no existing entry compares equal, because GetMasterUrl also returns null, so nothing
            // is written.
            if (GetMasterUrl() != masterServerUrl)
            {
                _memoryCache.Set(MASTER_SERVER_URL, masterServerUrl);
            }
        }

        private void SetCachedServerUrlStatus(MasterUrlStatus masterUrlStatus)
        {
            _memoryCache.Set(MASTER_SERVER_URL_STATUS, masterUrlStatus);
        }
    }
}
