using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Plates;
using Flash.Features.Business.HumanMachineInterfaces.Abstractions.LED.Bus;
using Flash.Module.Drawer;
using MediatR;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.HumanMachineInterfaces.Core.LED;

/// <summary>
/// Lights a drawer slot's LED: empty, loaded, finished, or error when the plate or its last task failed.
/// </summary>
public sealed class LedEventRequestHandler : IRequestHandler<LedEventRequest>
{
    private readonly ICSWLogger _logger;

    public LedEventRequestHandler(ICSWLogger logger)
    {
        _logger = logger;
    }

    public Task Handle(LedEventRequest request, CancellationToken cancellationToken)
    {
        if (request.Position?.Module is not IDrawerState drawer)
        {
            _logger.LogWarn($"No drawer to light for {request.Position}.");
            return Task.CompletedTask;
        }

        drawer.SetHmiLed(request.Position.DrawerSlot, ToLedEvent(request));
        return Task.CompletedTask;
    }

    public static HmiLedEvent ToLedEvent(LedEventRequest request)
    {
        if (request.PlateState == null)
        {
            return HmiLedEvent.PlateEmpty;
        }

        if (!IsOk(request.ErrorStatus) || !IsOk(request.LastTaskStatus) ||
            request.PlateState is PlateState.Failed or PlateState.Error or PlateState.BadPlate)
        {
            return HmiLedEvent.PlateError;
        }

        return request.PlateState == PlateState.Completed ? HmiLedEvent.PlateFinished : HmiLedEvent.PlateLoaded;
    }

    private static bool IsOk(ServiceResponseCode code) => code is ServiceResponseCode.Success or ServiceResponseCode.None;
}
