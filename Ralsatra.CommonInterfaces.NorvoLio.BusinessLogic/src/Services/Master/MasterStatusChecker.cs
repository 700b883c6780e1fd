/*
 * Checks whether a master server reports itself healthy by calling its health endpoint, retrying a
 * configured number of times with a delay between attempts. The result is recorded through
 * MasterUrlManager.SetStatus. IsHealthy runs the retry loop and CheckMaster makes one HTTP request
 * per attempt. CheckMaster turns most errors into an unhealthy result, but a TLS authentication
 * failure throws OperationException, which ends the retries early.
 */
namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master;

using Ralsatra.CommonInterfaces.Common.Models.Helpers;
using System.Threading.Tasks;
using System;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using Microsoft.Extensions.Logging;
using Interfaces;
using Newtonsoft.Json;
using Extensions;
using Helpers;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Security.Authentication;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;

[ExcludeFromCodeCoverage]
public class MasterStatusChecker : IMasterStatusChecker
{
    private const string HEALTHY = "Healthy";
    private readonly IOptions<HealthCheck> _healthCheck;
    private readonly ILogger<MasterStatusChecker> _logger;
    /// <summary>
    /// Null leaves the HttpClient default timeout in place.
    /// </summary>
    private readonly int? _timeout;

    public MasterStatusChecker(IOptions<HttpSettings> httpSettings, IOptions<HealthCheck> healthCheck, ILogger<MasterStatusChecker> logger)
    {
        _logger = logger;
        _healthCheck = healthCheck;
        _timeout = httpSettings.Value.TimeoutInSeconds;
    }

    public async Task<bool> IsHealthy(string masterUrl)
    {
        if (!string.IsNullOrEmpty(masterUrl))
        {
            // If RetryCount is zero or less, or the URL is empty, no request is made and the
            // status is set to false. For example, RetryCount 3 and RetryTimeout 5 give up to
            // three requests, each unhealthy one followed by a 5-second wait, including the last.
            for (int i = 0; i < _healthCheck.Value.RetryCount; i++)
            {
                try
                {
                    if (await CheckMaster(masterUrl))
                    {
                        MasterUrlManager.SetStatus(true);
                        return true;
                    }

                    _logger.LogWarning($"Master server (url: '{masterUrl}') is not healthy");
                    await Task.Delay((int)TimeSpan.FromSeconds(_healthCheck.Value.RetryTimeout).TotalMilliseconds);
                }
                catch (OperationException e)
                {
                    _logger.LogError(e, $"Error occurred during checking master (url: '{masterUrl}').");
                    // An authentication failure is not retried; execution falls through to set the
                    // status to false.
                    break;
                }
            }
        }

        MasterUrlManager.SetStatus(false);
        return false;
    }

    #region private methods

    private async Task<bool> CheckMaster(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }

        try
        {
            // A new handler and client are created and disposed on every attempt; whether the
            // server certificate is accepted is decided by ServerCertificateIsValid.
            using var httpClientHandler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (_, certificate, _, _) =>
                {
                    return certificate.ServerCertificateIsValid();
                }
            };

            using var httpClient = new HttpClient(httpClientHandler);

            if (_timeout.HasValue)
            {
                httpClient.Timeout = TimeSpan.FromSeconds(_timeout.Value);
            }

            var response = await httpClient.GetAsync($"{url.Combine("/health")}");

            if (response.IsSuccessStatusCode)
            {
                var healthCheckResponse = JsonConvert.DeserializeObject<Models.HealthCheckResponse>(await response.Content.ReadAsStringAsync());

                // The status must match "Healthy" exactly; a null body or missing status counts as
                // unhealthy, and a non-success status code falls through to false.
                return healthCheckResponse?.Status == HEALTHY;
            }
        }
        catch (HttpRequestException ex) when (ex.InnerException is AuthenticationException)
        {
            var message = $"Failed to check health of the '{url}', authentication exception.";
            _logger.LogError(ex, message);
            throw new OperationException(message, ex);
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Failed to check health of the '{url}'");
        }

        return false;
    }

    #endregion private methods
}
