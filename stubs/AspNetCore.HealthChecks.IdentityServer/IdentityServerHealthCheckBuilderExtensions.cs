// Stand-in for the AddIdentityServer(Uri) health check registration of AspNetCore.HealthChecks.IdentityServer.
using System;
using System.Collections.Generic;
using System.Net.Http;
using HealthChecks.IdentityServer;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class IdentityServerHealthCheckBuilderExtensions
    {
        private const string NAME = "IdentityServer4";

        public static IHealthChecksBuilder AddIdentityServer(this IHealthChecksBuilder builder, Uri idSvrUri, string name = default,
            HealthStatus? failureStatus = default, IEnumerable<string> tags = default, TimeSpan? timeout = default)
        {
            var registrationName = name ?? NAME;
            builder.Services.AddHttpClient(registrationName, client => client.BaseAddress = idSvrUri);

            return builder.Add(new HealthCheckRegistration(
                registrationName,
                sp => new IdentityServerHealthCheck(() => sp.GetRequiredService<IHttpClientFactory>().CreateClient(registrationName)),
                failureStatus,
                tags,
                timeout));
        }
    }
}
