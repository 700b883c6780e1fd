using Flash.Common.Services.Registrations;
using Flash.Driver;
using Flash.Features.Business.HardwareStatistics.Registrations;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Registrations;
using Flash.Infrastructure.DeviceAdapters.Registrations;
using Flash.Module.ThermoCycler;
using Flash.UIService.Tests.Storages;
using Microsoft.Extensions.DependencyInjection;
using Flash.UIService.Tests.Maintenance;
using Xunit;

namespace Flash.UIService.Tests.App;

/// <summary>
/// Job 1 (start), as far as it is reachable: the instrument's modules built by the instrument builder from the
/// shipped settings on the simulators, and initialized on the fake bus.
/// </summary>
[Collection("Config")]
public class InstrumentModulesTests
{
    [Fact]
    public void ModulesAreBuiltFromTheShippedSettingsAndInitialize()
    {
        using var provider = StorageFixture.Services(s =>
        {
            s.AddInstrumentModules();
        });
        Assert.True(provider.GetRequiredService<IInstrumentFunctionLifecycleService>().Initialize());

        var modules = provider.GetRequiredService<IInstrumentModules>();

        Assert.Equal(2, modules.Drawers.Length);
        Assert.Equal(2, modules.TCModules.Length);
        modules.Hand.Initialize();
        modules.Drawers[0].Initialize();
        Assert.False(modules.Hand.IsFaulted);
        Assert.False(modules.Drawers[0].IsFaulted);
    }
}
