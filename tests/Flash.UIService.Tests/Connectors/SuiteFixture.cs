using System.Diagnostics;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.Configuration;
using Flash.Connectors.SuiteConnector.Registrations;
using Flash.DataModel.Suite;
using Flash.Features.Business.SuiteConnectionConfigurator.Registrations;
using Flash.NorvoLio.Client.Helpers;
using Flash.NorvoLio.Client.Helpers.Interfaces;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Registrations;
using Flash.Utils.Serialization.Json;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// The Suite stand-in (stubs/SuiteServer) started as a process on a free loopback port, beside the NorvoLio server
/// that gives the bearer tokens; <see cref="Services"/> builds the backend's registrations pointed at both.
/// </summary>
public sealed class SuiteFixture : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "suite-conn-" + Guid.NewGuid().ToString("N"));
    private Process _suite;

    public NorvoLioServerFixture NorvoLio { get; } = new();
    public string SuiteUrl { get; }
    public int TimePort { get; } = NorvoLioServerFixture.FreePort();
    public string CertificateFile => Path.Combine(_folder, "suite.crt");
    public HttpClient Http { get; } = new(new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true });

    public SuiteFixture()
    {
        Directory.CreateDirectory(_folder);
        var port = NorvoLioServerFixture.FreePort();
        SuiteUrl = $"https://127.0.0.1:{port}/instrument/v1/";
        StartSuite();
    }

    public void StartSuite()
    {
        var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        var project = Path.Combine(root, "stubs/SuiteServer");
        var dll = Path.Combine(project, "bin/Debug/net10.0/SuiteServer.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\"") { WorkingDirectory = project, RedirectStandardOutput = true };
        start.Environment["Suite__SuiteUrl"] = SuiteUrl;
        start.Environment["Suite__CertificateFile"] = Path.Combine(_folder, "suite.pfx");
        start.Environment["Suite__TimeSynchronizationPort"] = TimePort.ToString();
        _suite = Process.Start(start)!;
        _suite.OutputDataReceived += (_, _) => { };
        _suite.BeginOutputReadLine();
        for (var i = 0; i < 120 && !IsUp(); i++)
        {
            Thread.Sleep(500);
        }
    }

    public void StopSuite()
    {
        _suite.Kill(true);
        _suite.WaitForExit();
    }

    /// <summary>What the stand-in received, by endpoint.</summary>
    public JObject Received() => JObject.Parse(Http.GetStringAsync(new Uri(new Uri(SuiteUrl), "/_stub/received")).Result);

    public ServiceProvider Services(bool simulation = false, Action<IServiceCollection> more = null, Func<HttpMessageHandler> suiteTransport = null)
    {
        var services = new ServiceCollection();
        services.AddSingleton(NorvoLio.Logger);
        services.AddCacheService();
        var cache = new ServiceCollection().AddSingleton(NorvoLio.Logger).AddCacheService().BuildServiceProvider().GetRequiredService<ICacheService>();
        var norvoLio = cache.GetNorvoLioSettingsConfigJson();
        norvoLio.HttpsPortNumber = NorvoLio.Settings.HttpsPortNumber;
        norvoLio.HttpPortNumber = NorvoLio.Settings.HttpPortNumber;
        cache.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings).Url = SuiteUrl;
        cache.GetApplicationSettingsConfigJson().SoftwareSuite.Simulation = simulation;
        services.AddSingleton(cache);
        services.AddSingleton<IJsonConverter, JsonConverter>();
        services.AddSingleton<INorvoLioStatus, NorvoLioStatus>();
        services.AddSingleton<INorvoLioHttpClient>(sp => new NorvoLioHttpClient(NorvoLio.Http, NorvoLio.Logger, cache, NorvoLio.Json));
        services.AddTransient<ITokenEndpointHelper, TokenEndpointHelper>();
        services.AddTransient<ITokenEndpointClient, TokenEndpointClient>();
        services.AddTransient<ITokenStore, TokenStore>();
        services.AddTransient<IUserService, UserService>();
        services.AddSingleton<ILoggedUserService, TestUser>();
        services.AddSingleton<IHardwareInfo>(new TestHardware(cache));
        services.AddSuiteConnectionConfigurator();
        more?.Invoke(services);
        services.AddSuiteConnector();
        services.AddHttpClient("suite").ConfigurePrimaryHttpMessageHandler(suiteTransport ?? (() =>
            new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true }));
        services.AddHttpClient("testSuite").ConfigurePrimaryHttpMessageHandler(() =>
            new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true });
        return services.BuildServiceProvider();
    }

    private bool IsUp()
    {
        try
        {
            return Http.GetAsync(new Uri(new Uri(SuiteUrl), "/_stub/received")).Result.IsSuccessStatusCode;
        }
        catch (AggregateException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        if (!_suite.HasExited)
        {
            StopSuite();
        }

        NorvoLio.Dispose();
        try
        {
            Directory.Delete(_folder, true);
        }
        catch (IOException)
        {
        }
    }

    private class TestUser : ILoggedUserService
    {
        public bool IsLoggedToCsw => true;
        public string UserName => "TestUserAdmin";
        public string UserId => "c552dd42-709c-4aef-a932-35e24b1cc418";
        public void SetUser(System.Security.Claims.ClaimsIdentity claimsIdentity) { }
        public void SetUserAsLoggedIn() { }
        public void SetUserAsLoggedOut() { }
    }

    private class TestHardware : Fakes.NoModulesHardware
    {
        private readonly ICacheService _cache;
        public TestHardware(ICacheService cache) => _cache = cache;
        public override InstrumentSettingsJson InstrumentSettings => _cache.GetInstrumentSettingsJson();
        public override SystemFeatureConfigJson SystemFeature => _cache.GetSystemFeatureConfig();
    }
}

[CollectionDefinition(Name)]
public class SuiteCollection : ICollectionFixture<SuiteFixture>
{
    public const string Name = "Suite stand-in";
}
