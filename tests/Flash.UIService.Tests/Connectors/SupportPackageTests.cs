using System.IO.Compression;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.Registrations;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Features.Business.SupportPackages.Abstractions;
using Flash.Features.Business.SupportPackages.Registrations;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Redbus;
using Redbus.Events;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// Support packages (031) as AddSupportPackages joins them, beside the Suite connector on the Suite stand-in.
/// </summary>
[Collection(SuiteCollection.Name)]
public class SupportPackageTests
{
    private readonly SuiteFixture _suite;

    public SupportPackageTests(SuiteFixture suite) => _suite = suite;

    // Not Linux: no shell commands (journal, network, NorvoLio database export) run here.
    private sealed class NotLinux : ISystemInformationProvider
    {
        public bool IsLinux => false;
        public bool IsWindows => true;
        public void ThrowIfNotLinux() => throw new PlatformNotSupportedException();
        public string GetSystemInformation() => "test";
    }

    private ServiceProvider Services(Func<HttpMessageHandler> suiteTransport = null) => _suite.Services(more: s => s
        .AddFlashCommonServices()
        .AddSingleton<ISystemInformationProvider, NotLinux>()
        .AddSingleton<INorvoLioLogsManager, NorvoLioLogsManager>()
        .AddSupportPackages(), suiteTransport: suiteTransport);

    [Fact]
    public void PackageHoldsTheLogsAndMasksTheNorvoLioClientSecret()
    {
        using var services = Services();
        Directory.CreateDirectory("Logs");
        var log = Path.Combine("Logs", "csw_support_test.log");
        File.WriteAllText(log, "a log line");
        SupportPackageGenerationResult result = null;
        try
        {
            result = services.GetRequiredService<ISupportPackageService>()
                .GeneratePackage(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1));

            using var zip = ZipFile.OpenRead(result.PackagePath);
            using var logEntry = new StreamReader(zip.GetEntry("Logs/csw_support_test.log")!.Open());
            using var settings = new StreamReader(zip.GetEntry("InstrumentMetadata/Config/NorvoLioSettings.json")!.Open());
            var settingsText = settings.ReadToEnd();

            Assert.True(result.IsSuccess);
            Assert.Equal("a log line", logEntry.ReadToEnd());
            Assert.DoesNotContain("CLIENT_SECRET_PLACEHOLDER", settingsText);
            Assert.Contains("OBFUSCATED", settingsText);
        }
        finally
        {
            File.Delete(log);
            if (result?.PackagePath != null)
                File.Delete(result.PackagePath);
        }
    }

    [Fact]
    public async Task UploadedPackageReachesTheSuite()
    {
        using var services = Services();

        // No log of this test's hour: the package still goes, the answer says the logs were empty.
        var response = await services.GetRequiredService<ISupportPackageService>()
            .UploadToSuiteAsync(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow);

        Assert.Equal(ServiceResponseCode.NoLogsFromDateRange, response.Code);
        var uploaded = _suite.Received()["supportPackages"]!.Last!;
        Assert.StartsWith("SP_", uploaded.Value<string>("fileName"));
        Assert.Contains("InstrumentMetadata/Config/NorvoLioSettings.json", uploaded["entries"]!.ToString());
    }

    [Fact]
    public async Task FailedUploadLeavesNoPackageBehind()
    {
        // A transport that does not trust the stand-in's self-signed certificate: the upload request fails.
        using var services = Services(() => new HttpClientHandler());
        var packages = Directory.GetFiles(AppContext.BaseDirectory, "SP_*").Length;

        var response = await services.GetRequiredService<ISupportPackageService>()
            .UploadToSuiteAsync(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow);

        Assert.NotEqual(ServiceResponseCode.Ok, response.Code);
        Assert.Equal(packages, Directory.GetFiles(AppContext.BaseDirectory, "SP_*").Length);
    }

    [Fact]
    public async Task CancelAfterTheUploadLeavesItFinished()
    {
        using var services = Services();
        var status = new TaskCompletionSource<SupportPackageEventArgs>();
        var token = RedbusMessageBus.Instance.EventBus.Subscribe<PayloadEvent<SupportPackageEventArgs>>(e => status.TrySetResult(e.Payload));
        try
        {
            var supportPackages = services.GetRequiredService<ISupportPackageService>();
            await supportPackages.UploadToSuiteAsync(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow);
            supportPackages.CancelExporting();

            Assert.Equal(SupportPackageStatus.Finished, (await status.Task.WaitAsync(TimeSpan.FromSeconds(10))).Status);
        }
        finally
        {
            RedbusMessageBus.Instance.EventBus.Unsubscribe(token);
        }
    }
}
