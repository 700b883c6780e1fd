using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions.Bus;
using Flash.Features.Business.Maintenance.SelfTesting.Core;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.PresenceSensorCheckCommand;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SelfCheck;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SensorCheck;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Helpers;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.NorvoLio.Client.Permissions;
using Microsoft.Extensions.DependencyInjection;
using Redbus;
using Redbus.Events;
using Talbetra.Flash.Driver.Sensor;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

/// <summary>
/// Self tests through the controller's routes, with the self-testing services registered as AddSelfTesting
/// registers them, on the simulated instrument; the reports are those the UI gets from the event bus.
/// </summary>
[Collection("Config")]
public sealed class SelfTestTests : IDisposable
{
    private readonly List<InstrumentTestReport> _reports = new();
    private readonly TaskCompletionSource _end = new();
    private readonly SubscriptionToken _subscription;
    private readonly ServiceProvider _instrument = SimulatedInstrument.Start(s =>
    {
        s.AddTransient<IAvailableSlotHelper, AvailableSlotHelper>();
        s.AddTransient<IInstrumentTestService, InstrumentTestService>();
        s.AddTransient<ISensorCheckService, SensorCheckService>();
        s.AddTransient<IModulesSelfCheckService, ModulesSelfCheckService>();
        s.AddTransient<IInstrumentTestNotifier, InstrumentTestNotifier>();
        s.AddTransient<ISensorCheckCommandBuilder, SensorCheckCommandBuilder>();
    }, PlateInFirstSlotOnly);

    public SelfTestTests()
    {
        _subscription = RedbusMessageBus.Instance.EventBus.Subscribe<PayloadEvent<InstrumentTestReportEventArgs>>(e =>
        {
            lock (_reports) _reports.Add(e.Payload.Report);
            if (e.Payload.Report.ReportType is InstrumentTestReportType.Finished or InstrumentTestReportType.Failed or InstrumentTestReportType.Aborted)
                _end.TrySetResult();
        });
    }

    private IHardwareInfo Hardware => _instrument.GetRequiredService<IHardwareInfo>();

    private async Task<int> Post(string route, object body = null)
    {
        using var host = new MaintenanceHost(s => s.AddSingleton(_instrument.GetRequiredService<IInstrumentTestService>()));
        var response = await MaintenanceHost.Json(await host.Client(NorvoLioPermission.Flash_Common_AdminFunctions)
            .PostAsync("api/self-test/" + route, body == null ? null : MaintenanceHost.Body(body)));
        return (int)response["code"];
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task SelfTestRunsEveryModule(bool extended)
    {
        Assert.Equal(0, await Post($"start/{extended}"));
        await _end.Task.WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Equal(InstrumentTestReportType.Finished, _reports.Last().ReportType);
        Assert.Equal(Hardware.AllModules.Count * (extended ? 2 : 1), _reports.Count(r => r.Message.StartsWith("## Module")));
        Assert.DoesNotContain(Hardware.AllModules, m => m.Booked);
    }

    [Fact]
    public async Task SavedResultIsWrittenToTheDiagnosticsFolder()
    {
        Assert.Equal(0, await Post("save-result", new { LogResult = "## Module HAND SELF test" }));

        var file = Assert.Single(Directory.GetFiles("HardwareDiagnostics"));
        Directory.Delete("HardwareDiagnostics", true);
        Assert.Matches(@"HardwareDiagnostics_\d{6}_\d{6}\.txt$", file);
    }

    [Fact]
    public async Task SensorCheckFindsThePlateInTheFirstSlot()
    {
        Assert.Equal(0, await Post("check-sensors/1"));
        await _end.Task.WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Contains(_reports, r => r.ReportType == InstrumentTestReportType.Success && r.Message.StartsWith("[SensorCheck] Drawer 1-1: Plate  Present"));
    }

    /// <summary>
    /// A plate in the first slot of the first drawer (as the slots' saved state says), none elsewhere.
    /// </summary>
    private static void PlateInFirstSlotOnly(IHardwareInfo hardware)
    {
        var drawer = hardware.DrawerModules[0];
        ((SensorSimulator<bool>)drawer.Slots[0].PlateSensor.BaseSensor).SetValue(true);
        drawer.SetPlateRecognitionInSlots(new bool?[] { true, false, false, false });
        foreach (var sensor in hardware.ThermoCyclerModules.Select(m => m.PlatePresenceSensor).Append(hardware.PrimerRollerModule.PlatePresenceSensor))
            ((SensorSimulator<bool>)sensor.BaseSensor).SetValue(false);
    }

    public void Dispose()
    {
        RedbusMessageBus.Instance.EventBus.Unsubscribe(_subscription);
        _instrument.Dispose();
    }
}
