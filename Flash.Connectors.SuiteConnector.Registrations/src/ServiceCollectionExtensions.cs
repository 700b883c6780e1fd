using System.Net.Http;
using Flash.Configuration.Extensions;
using Flash.Connectors.SuiteConnector.Abstractions.Api;
using Flash.Connectors.SuiteConnector.Abstractions.Api.AuditTrail;
using Flash.Connectors.SuiteConnector.Abstractions.Api.LabwareFiles;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Notification;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Flash.Connectors.SuiteConnector.Abstractions.Api.RegisterInstrument;
using Flash.Connectors.SuiteConnector.Abstractions.Api.TestConnection;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Upload;
using Flash.Connectors.SuiteConnector.Core;
using Flash.Connectors.SuiteConnector.Core.Api;
using Flash.Connectors.SuiteConnector.Core.Api.AuditTrail;
using Flash.Connectors.SuiteConnector.Core.Api.LabwareFiles;
using Flash.Connectors.SuiteConnector.Core.Api.Notification;
using Flash.Connectors.SuiteConnector.Core.Api.Plate;
using Flash.Connectors.SuiteConnector.Core.Api.RegisterInstrument;
using Flash.Connectors.SuiteConnector.Core.Api.TestConnection;
using Flash.Connectors.SuiteConnector.Core.Api.Upload;
using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.Connectors.SuiteConnector.Core.Client.Headers;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Misc.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Polly;
using Polly.Extensions.Http;

namespace Flash.Connectors.SuiteConnector.Registrations;

public static class ServiceCollectionExtensions
{
    private const string COMMON_POLICY = "CommonPolicy";

    /// <summary>
    /// The Suite API services, or their simulation twins when the application settings ask for a simulated Suite
    /// (SoftwareSuite.Simulation) or the Suite address is a simulation one. Needs the cache service registered.
    /// </summary>
    public static IServiceCollection AddSuiteConnector(this IServiceCollection services)
    {
        bool simulation;
        using (var provider = services.BuildServiceProvider())
        {
            var cache = provider.GetRequiredService<ICacheService>();
            simulation = cache.GetApplicationSettingsConfigJson().SoftwareSuite.Simulation
                || cache.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings).SimulateMode();
        }

        services.AddHttpClient("suite", (sp, client) =>
                client.BaseAddress = new Uri(sp.GetRequiredService<ICacheService>()
                    .GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings).BaseUrl))
            .AddHttpMessageHandler(() => new SuiteErrorResponseHandler())
            .AddPolicyHandler(request => request.GetPolicyExecutionContext()?.ContainsKey(COMMON_POLICY) == true
                ? HttpPolicyExtensions.HandleTransientHttpError().WaitAndRetryAsync(3, attempt => TimeSpan.FromSeconds(attempt))
                : Policy.NoOpAsync<HttpResponseMessage>());
        services.AddHttpClient("testSuite");

        services.AddTransient<SuiteApiClient>();
        services.AddTransient<TestSuiteApiClient>();
        services.AddSingleton<ICommonHeaders, SuiteCommonHeaders>();
        services.AddSingleton<ICommonHeadersFactory, CommonHeadersFactory>();
        services.AddTransient(typeof(ICommonHttpClient<,>), typeof(CommonHttpClient<,>));
        services.AddTransient<UriService>();
        services.AddTransient<IPlatesApiServiceResponseConverter, PlatesApiServiceResponseConverter>();
        services.AddTransient<INotificationApiServiceResponseConverter, NotificationApiServiceResponseConverter>();
        services.AddTransient<ITestConnectionService, TestConnectionService>();
        services.AddTransient<ISuiteConnectionTesterClient, SuiteConnectionTesterClient>();

        services.ChooseImplementation<IPlateApiService, PlateSimulationApiService, PlateApiService>(simulation);
        services.ChooseImplementation<INotificationApiService, NotificationSimulationApiService, NotificationApiService>(simulation);
        services.ChooseImplementation<IUploadApiService, UploadSimulationApiService, UploadApiService>(simulation);
        services.ChooseImplementation<IRegisterInstrumentApiService, RegisterInstrumentSimulationApiService, RegisterInstrumentApiService>(simulation);
        services.ChooseImplementation<ILabwareFilesApiService, LabwareFilesSimulationApiService, LabwareFilesApiService>(simulation);
        services.ChooseImplementation<IAuditTrailApi, AuditTrailSimulationApiService, AuditTrailApi>(simulation);
        return services;
    }
}
