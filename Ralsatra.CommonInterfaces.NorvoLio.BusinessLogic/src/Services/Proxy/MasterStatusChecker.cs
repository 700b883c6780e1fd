/*
 * Probes a master server's /health endpoint. It reports healthy only when the server answers with
 * a success status and a JSON body whose Status equals "Healthy". Any failure counts as unhealthy
 * and is logged. The exception is a TLS authentication failure, which is rethrown as an
 * OperationException so callers such as the URL store can record it separately from an ordinary
 * unhealthy answer.
 */
using System;
using System.Net.Http;
using System.Security.Authentication;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.Common.Models.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class MasterStatusChecker : IMasterStatusChecker
    {
        public const string HEALTHY = "Healthy";
        private readonly HttpClient _httpClient;
        private readonly ILogger<MasterStatusChecker> _logger;

        public MasterStatusChecker(HttpClient httpClient, ILogger<MasterStatusChecker> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        /// <summary>
        /// An empty or null URL returns false without making a request.
        /// </summary>
        public async Task<bool> IsMasterHealthy(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            try
            {
                var healthCheckUrl = UrlHelper.Combine(url, "/health");
                // Each probe is limited to 10 seconds. A timeout surfaces as a cancellation
                // exception, which the general catch below logs and turns into false.
                using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                var response = await _httpClient.GetAsync(healthCheckUrl, timeoutCts.Token);
                // A non-success status code skips this block and reaches the final false without
                // any log entry.
                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = await response.Content.ReadAsStringAsync();
                    var healthCheckResponse = JsonSerializer.Deserialize<HealthCheckResponse>(jsonResponse, JsonSerializerDefaultOptions.Get());

                    // The comparison is case-sensitive, so a status of "healthy", or a body that
                    // deserializes to null, gives false.
                    return healthCheckResponse?.Status == HEALTHY;
                }
            }
            catch (HttpRequestException ex)
                when (ex.InnerException is AuthenticationException)
            {
                // Reached only when the HTTP failure's inner exception is an
                // AuthenticationException, such as a rejected server certificate. The error is
                // logged and rethrown wrapped, with the original as inner exception.
                var exceptionMsg =
                    $"Failed to check health of the '{url}', authentication exception.";
                _logger.LogError(ex, exceptionMsg);
                throw new OperationException(exceptionMsg, ex);
            }
            catch (Exception ex)
            {
                // Every other exception, including JSON errors and timeouts, is logged here, and
                // the method then returns false.
                _logger.LogError(ex, "Failed to check health of the '" + url + "'");
            }

            return false;
        }
    }
}
