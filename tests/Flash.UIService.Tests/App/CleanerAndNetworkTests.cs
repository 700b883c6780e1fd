using System.Net.NetworkInformation;
using Flash.Common.Services.Registrations;
using Flash.Features.Business.NetworkConfigurator.Abstractions;
using Flash.Features.Business.NetworkConfigurator.Registrations;
using Flash.Features.Business.TemporaryDataCleaners.Abstractions;
using Flash.Features.Business.TemporaryDataCleaners.Registrations;
using Flash.UIService.Tests.Storages;
using Flash.Utils.Time;
using Microsoft.Extensions.DependencyInjection;
using SignalRMessaging.Registrations;
using Talbetra.Flash.Common.Linux.Processes;
using Xunit;

namespace Flash.UIService.Tests.App;

/// <summary>
/// Job 6: the temporary-data cleaner and the network configurator on their registrations.
/// </summary>
[Collection("Config")]
public class CleanerAndNetworkTests
{
    private sealed class LaterClock(TimeSpan ahead) : ISystemClock
    {
        public DateTime UtcNow => DateTime.UtcNow + ahead;
    }

    [Fact]
    public async Task CleanerRemovesLogsOlderThanTheRetentionPeriod()
    {
        var config = Path.Combine(AppContext.BaseDirectory, "Config");
        var logs = Path.Combine(AppContext.BaseDirectory, "LogFiles");
        Directory.CreateDirectory(logs);
        var rolled = Path.Combine(logs, "CSW.log.7");
        var other = Path.Combine(logs, "keep.txt");
        File.WriteAllText(rolled, "old");
        File.WriteAllText(other, "not a log");
        File.WriteAllText(Path.Combine(config, "TemporaryDataCleaner.var.json"), "{ \"ScheduleCheckSleepPeriod\": 50 }");
        try
        {
            // 29 days later the file is older than the 28-day retention of the shipped settings.
            await using var provider = await StorageFixture.MigratedServices(s =>
            {
                s.AddFlashCommonServices();
                s.AddSingleton<ISystemClock>(new LaterClock(TimeSpan.FromDays(29)));
                s.AddTemporaryDataCleaners();
            });
            var worker = provider.GetRequiredService<ITemporaryDataCleanerWorker>();
            worker.StartWorker();
            for (var i = 0; i < 100 && File.Exists(rolled); i++)
                await Task.Delay(50);
            worker.StopWorker();

            Assert.False(File.Exists(rolled));
            Assert.True(File.Exists(other));
            Assert.Equal(3, provider.GetRequiredService<ITemporaryDataCleaningStatus>().GetStatus().Schedule);
        }
        finally
        {
            File.Delete(other);
            File.Delete(Path.Combine(config, "TemporaryDataCleaner.var.json"));
        }
    }

    [Fact]
    public void NetworkConfiguratorReadsThePrimaryInterfaceOfThisMachine()
    {
        using var provider = StorageFixture.Services(s =>
        {
            s.AddFlashCommonServices();
            s.AddLogging();
            s.AddSignalServices();
            s.AddNetworkConfigurator();
        });
        var network = provider.GetRequiredService<INetworkService>();

        network.EnableOnce();

        var lan = network.GetLanInfo();
        var up = NetworkInterface.GetAllNetworkInterfaces()
            .Where(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet && x.OperationalStatus == OperationalStatus.Up)
            .Select(x => x.Id);
        Assert.Contains(lan.Name, up);
        Assert.True(lan.IsNetworkAvailable);
        Assert.Equal(NetworkInterface.GetAllNetworkInterfaces().Single(x => x.Id == lan.Name)
            .GetIPProperties().UnicastAddresses.First(x => x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            .Address.ToString(), lan.IpAddress);
    }

    [Fact]
    public void StaticLanSettingsWithAGatewayOutsideTheNetworkAreRefused()
    {
        using var provider = StorageFixture.Services(s =>
        {
            s.AddFlashCommonServices();
            s.AddLogging();
            s.AddSignalServices();
            s.AddNetworkConfigurator();
        });
        var validator = provider.GetRequiredService<FluentValidation.IValidator<LanIpInfo>>();

        var result = validator.Validate(new LanIpInfo { IpAddress = "192.168.1.10", SubnetMask = "255.255.255.0", Gateway = "192.168.2.1" });

        Assert.Equal("Gateway is outside of network", Assert.Single(result.Errors).ErrorMessage);
    }

    [Fact]
    public async Task ACommandWithMuchErrorOutputRunsToCompletion()
    {
        using var provider = StorageFixture.Services(s => s.AddFlashCommonServices());
        var launcher = provider.GetRequiredService<IProcessLauncher>();

        var result = await Task.Run(() => launcher.RunToCompletionUsingBash("head -c 200000 /dev/zero >&2; echo done"))
            .WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal("done", result.StandardOutput.Trim());
        Assert.Equal(200000, result.StandardError.Length);
    }
}
