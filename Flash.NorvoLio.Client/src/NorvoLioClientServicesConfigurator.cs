/*
 * Registers the NorvoLio client's services in the dependency injection container. It also sets up
 * a typed HTTP client whose timeout comes from the cached NorvoLio settings and whose requests
 * pass through a retry policy. The status object, the status worker, the logs manager and the
 * notifier are singletons, so one instance is shared. All other services are transient, so each
 * resolve builds a new instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using Flash.DataModel.Norvolio.Enums;
using Flash.NorvoLio.Client.Builders;
using Flash.NorvoLio.Client.Helpers;
using Flash.NorvoLio.Client.Helpers.Interfaces;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.NorvoLio.Client.Worker;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Polly;
using Polly.Extensions.Http;

namespace Flash.NorvoLio.Client
{
    [ExcludeFromCodeCoverage]
    public static class NorvoLioClientServicesConfigurator
    {
        public static void ConfigureNorvoLioServices(this IServiceCollection services)
        {
            services
                .AddSingleton<INorvoLioStatus, NorvoLioStatus>()
                .AddSingleton<NorvoLioStatusSynchronizerWorker>();

            // The timeout is applied each time a client instance is configured, reading the
            // settings from the cache service at that moment. Because the policy handler sits
            // inside the client, this one timeout bounds all retry attempts of a send together.
            services.AddHttpClient<INorvoLioHttpClient, NorvoLioHttpClient>()
                .AddPolicyHandler(GetRetryPolicy())
                .ConfigureHttpClient((sp, httpClient) =>
                {
                    var norvoLioConfig = sp.GetRequiredService<ICacheService>().GetNorvoLioSettingsConfigJson();
                    // Falls back to 15 seconds when the settings lookup yields null.
                    var requestTimeout = norvoLioConfig?.RequestTimeoutInSeconds ?? 15;
                    httpClient.Timeout = TimeSpan.FromSeconds(requestTimeout);
                });
            services.AddTransient<ITokenEndpointClient, TokenEndpointClient>();
            services.AddTransient<ITokenStore, TokenStore>();
            services.AddTransient<IMasterUrlUpdater, MasterUrlUpdater>();
            services.AddTransient<IMasterUrlService, MasterUrlService>();
            services.AddTransient<IUserService, UserService>();
            services.AddTransient<ISetMasterUrlRequestBuilder, SetMasterUrlRequestBuilder>();
            services.AddSingleton<INorvoLioLogsManager, NorvoLioLogsManager>();
            services.AddSingleton<IServiceStatusNotifier, ServiceStatusNotifier>();
            services.AddTransient<ITokenEndpointHelper, TokenEndpointHelper>();
            services.AddTransient<INorvoLioConfigurationService, NorvoLioConfigurationService>();
            services.AddTransient<INorvoLioHealthService, NorvoLioHealthService>();
            services.AddTransient<INorvoLioCommunicationCheckService, NorvoLioCommunicationCheckService>();
        }
        private static IAsyncPolicy<HttpResponseMessage> GetRetryPolicy()
        {
            // Retries on HttpRequestException, 5xx and 408 responses, and also on 404. There are
            // up to three retries, four sends in all, with waits of 2^attempt seconds: 2, 4 and 8
            // seconds, or 14 seconds of waiting before the last response is returned as is.
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .OrResult(msg => msg.StatusCode == HttpStatusCode.NotFound)
                .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
        }
    }
}
