using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.ErrorClearing.Core;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.UIService.Tests.Connectors;
using Flash.UIService.Tests.Operator;
using log4net;
using log4net.Appender;
using log4net.Config;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Redbus;
using Redbus.Events;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.App;

/// <summary>
/// Jobs 4 and 5: the module events SetupModuleEvents wires at start-up (<see cref="Instrument"/>), on the simulated instrument.
/// </summary>
[Collection(SuiteCollection.Name)]
public sealed class ModuleEventsTests : IDisposable
{
    private readonly SuiteFixture _suite;
    private readonly List<EjectRetractCompletedResponse> _completed = new();
    private readonly SubscriptionToken _token;

    public ModuleEventsTests(SuiteFixture suite)
    {
        _suite = suite;
        _token = RedbusMessageBus.Instance.EventBus.Subscribe<PayloadEvent<EjectRetractCompletedResponse>>(e =>
        {
            lock (_completed) _completed.Add(e.Payload);
        });
    }

    private int Completed(ServiceResponseCode status)
    {
        lock (_completed) return _completed.Count(r => r.ModuleName == "Drawer0" && r.Status == status);
    }

    [Fact]
    public void DrawerButtonEjectsAndRetractsForALoggedInUserOnly()
    {
        using var instrument = new Instrument(_suite);
        var drawer = instrument.Drawer(0);

        instrument.PressButton(0);
        Instrument.WaitUntil(() => Completed(ServiceResponseCode.Success) == 1, "eject completed");
        Assert.Equal(DrawerModuleState.Ejected, drawer.CurrentState);
        instrument.PressButton(0);
        Instrument.WaitUntil(() => Completed(ServiceResponseCode.Success) == 2, "retract completed");
        Assert.Equal(DrawerModuleState.Homed, drawer.CurrentState);

        instrument.Get<ILoggedUserService>().SetUserAsLoggedOut();
        instrument.PressButton(0);
        Instrument.WaitUntil(() => Completed(ServiceResponseCode.NotLoggedIn) == 1, "refused", 5);
        Assert.Equal(DrawerModuleState.Homed, drawer.CurrentState);
    }

    [Fact]
    public void FaultIsLatchedInTheSettingsFileWithADumpAndClearingResetsIt()
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Config/BarcodeScanner/BarcodeScanner.var.json");
        var kept = File.Exists(file) ? File.ReadAllText(file) : null;
        var log = new MemoryAppender();
        var repository = LogManager.CreateRepository(Guid.NewGuid().ToString("N"));
        BasicConfigurator.Configure(repository, log);
        try
        {
            using var instrument = new Instrument(_suite, s =>
                s.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(repository.Name, "CSWLogger"))));
            var scanner = instrument.Get<IHardwareInfo>().BarcodeScannerModule;

            scanner.SetFault(ServiceResponseCode.BarcodeScannerModuleFaulted);

            Assert.Equal((int)ServiceResponseCode.BarcodeScannerModuleFaulted, (int)JObject.Parse(File.ReadAllText(file))["latchingError"]!);
            Assert.Contains(log.GetEvents(), e => e.RenderedMessage.StartsWith($"Debug infos of {scanner.Name}:"));

            Assert.True(new ErrorClearingService(instrument.Get<ICSWLogger>()).ClearErrorsAndHome(scanner));
            Assert.Null(JObject.Parse(File.ReadAllText(file))["latchingError"]);
            Assert.Equal(0, instrument.Get<ICacheService>().GetBarcodeScannerModuleSettings().LatchingError);
        }
        finally
        {
            if (kept == null) File.Delete(file);
            else File.WriteAllText(file, kept);
        }
    }

    public void Dispose() => RedbusMessageBus.Instance.EventBus.Unsubscribe(_token);
}
