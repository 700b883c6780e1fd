// Stand-in for HealthChecks.IdentityServer.IdSvrHealthCheck: healthy when the discovery document answers 200.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace HealthChecks.IdentityServer
{
    public class IdentityServerHealthCheck : IHealthCheck
    {
        private const string DISCOVERY_ENDPOINT = ".well-known/openid-configuration";
        private readonly Func<HttpClient> _httpClientFactory;

        public IdentityServerHealthCheck(Func<HttpClient> httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
        {
            try
            {
                var client = _httpClientFactory();
                using var response = await client.GetAsync(DISCOVERY_ENDPOINT, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                return response.IsSuccessStatusCode
                    ? HealthCheckResult.Healthy()
                    : new HealthCheckResult(context.Registration.FailureStatus, $"Discovery endpoint answered {(int)response.StatusCode}");
            }
            catch (Exception ex)
            {
                return new HealthCheckResult(context.Registration.FailureStatus, exception: ex);
            }
        }
    }
}
