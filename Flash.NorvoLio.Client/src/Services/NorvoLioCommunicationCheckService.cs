/*
 * Checks whether NorvoLio can be reached, in two ways. One asks for the master URL again and again
 * until an answer arrives, and returns a connection status. The other fetches the CA certificate
 * from a given host and port over plain HTTP, and returns a bool. Failures inside these requests
 * are logged rather than thrown.
 */
using Flash.DataModel.Norvolio.Enums;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

namespace Flash.NorvoLio.Client.Services
{
    public class NorvoLioCommunicationCheckService : INorvoLioCommunicationCheckService
    {
        internal const int MAX_CHECK_RETRIES = 5;
        private const string MASTER_CERTIFICATE_ENDPOINT_URI_FORMAT = "http://{0}:{1}/api/v1/certificate/ca";

        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;
        private readonly IDelayer _delayer;
        private readonly IMasterUrlService _masterUrlService;
        private readonly INorvoLioHttpClient _httpClient;

        public NorvoLioCommunicationCheckService(IMasterUrlService masterUrlService, ICSWLogger logger, ICacheService cacheService, IDelayer delayer, INorvoLioHttpClient httpClient)
        {
            _masterUrlService = masterUrlService;
            _logger = logger;
            _cacheService = cacheService;
            _delayer = delayer;
            _httpClient = httpClient;
        }

        public async Task<ServiceConnectionStatus> CheckCommunicationAsync()
        {
            // The retry interval is read once, before the loop, so every wait uses the same value.
            var retryInterval = _cacheService.GetNorvoLioSettingsConfigJson().CommunicationCheckRetryIntervalInSeconds;

            // The counter runs from 0 to MAX_CHECK_RETRIES inclusive, giving six attempts and five
            // waits. With a 10 s interval, that is at least 50 s of delay before Disconnected is
            // returned.
            for (int retry = 0; retry <= MAX_CHECK_RETRIES; retry++)
            {
                try
                {
                    // The first attempt runs without any delay.
                    if (retry != 0)
                    {
                        await _delayer.DelayAsync(TimeSpan.FromSeconds(retryInterval), CancellationToken.None);
                    }

                    var checkResult = await _masterUrlService.GetMasterUrl();
                    // A null result is a non-success status that GetMasterUrl has already logged.
                    // It simply moves on to the next attempt, as an exception does.
                    if (checkResult != null)
                    {
                        _logger.LogInfo("Communication with NorvoLio went fine.");
                        return ServiceConnectionStatus.Connected;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogWarn("Can't communicate with NorvoLio. Retry failed. Error: " + ex.Message);
                }
            }

            _logger.LogError("Can't communicate with NorvoLio. Finally failed.");
            return ServiceConnectionStatus.Disconnected;
        }

        public async Task<bool> IsCertificateAvailableAtHostAsync(string host, int port, CancellationToken ct)
        {
            var uri = string.Format(MASTER_CERTIFICATE_ENDPOINT_URI_FORMAT, host, port);

            try
            {
                var response = await _httpClient.SendGetAsync(uri, ct);
                _logger.LogDebug("Connection check - certificate download - succeed on " + uri);

                // The debug line above is written for any response received, but only a success
                // status returns true.
                return response.IsSuccessStatusCode;
            }
            catch (HttpRequestException he)
            {
                // StatusCode is empty when no HTTP response was received at all.
                _logger.LogError($"Connection check - certificate download -  failed on {uri}, Code: {he.StatusCode}, Message: {he.Message}");
            }
            catch (TaskCanceledException te)
            {
                // This covers both a client timeout and cancellation through ct; each one yields
                // false.
                _logger.LogError($"Connection check - certificate download -  failed on {uri}, Message: {te.Message}");
            }
            catch (Exception ex)
            {
                _logger.LogException("Connection check - certificate download - failed on " + uri, ex);
            }

            return false;
        }
    }
}
