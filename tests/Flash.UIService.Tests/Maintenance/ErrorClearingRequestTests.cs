using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;
using Flash.Features.Business.Maintenance.ErrorClearing.Core;
using Flash.Features.Business.Maintenance.Servicing.Core;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

/// <summary>
/// Error clearing of the simulated instrument's faulted modules through the request handler, its progress
/// reaching the UI through the notifier as SignalR messages.
/// </summary>
[Collection("Config")]
public sealed class ErrorClearingRequestTests : IDisposable
{
    private readonly ServiceProvider _instrument = SimulatedInstrument.Start(_ => { });
    private readonly (ISignalRMessageSender Service, Recorder<ISignalRMessageSender> Recorder) _ui = Recorder<ISignalRMessageSender>.Create();
    private readonly IHardwareInfo _hardware;
    private readonly ErrorClearingRequestHandler _handler;

    public ErrorClearingRequestTests()
    {
        _hardware = _instrument.GetRequiredService<IHardwareInfo>();
        var logger = _instrument.GetRequiredService<ICSWLogger>();
        _handler = new ErrorClearingRequestHandler(logger, new ErrorClearingProgressNotifier(_ui.Service), Recorder<IPlateReturn>.Create().Service,
            _hardware, new ErrorClearingService(logger), Recorder<IServiceOperatorHelper>.Create().Service,
            Recorder<IInstrumentRecovery>.Create().Service, _instrument.GetRequiredService<IMemoryCache>());
    }

    [Fact]
    public void FaultedModuleIsCleared()
    {
        _hardware.HandModule.SetFault(ServiceResponseCode.HandHomeError);

        var result = _handler.ClearAllModulesErrors();

        Assert.True(result.ClearingSuccessful);
        Assert.False(_hardware.HandModule.IsFaulted);
        Assert.Equal(new ModuleError("Hand", (int)ServiceResponseCode.HandHomeError), Assert.Single(result.ModulesWithClearedErrors));
        var progress = (PayloadMessage<ErrorClearingMessage>)_ui.Recorder.Calls.Last().Args[0];
        Assert.Equal(("ErrorClearing", ErrorClearingState.SUCCESSFUL), (progress.Name, Assert.Single(progress.Payload.Modules).ClearingState));
    }

    [Fact]
    public void FaultNeedingARestartIsNotClearedWithoutOne()
    {
        _hardware.DrawerModules[1].SetFault(ServiceResponseCode.DrawerModuleError);

        var result = _handler.ClearAllModulesErrorsWithoutRestart();

        Assert.False(result.ClearingSuccessful);
        Assert.True(_hardware.DrawerModules[1].IsFaulted);
        Assert.Equal(_hardware.DrawerModules[1].Name, Assert.Single(result.ModulesWithUnclearedErrors).ModuleName);
    }

    public void Dispose() => _instrument.Dispose();
}
