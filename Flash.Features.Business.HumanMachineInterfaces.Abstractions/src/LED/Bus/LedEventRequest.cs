using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;
using MediatR;

namespace Flash.Features.Business.HumanMachineInterfaces.Abstractions.LED.Bus;

/// <summary>
/// Asks for a drawer slot's LED to show the state of the plate in it (no state: the slot is empty).
/// </summary>
public sealed class LedEventRequest : IRequest
{
    public LedEventRequest(PlatePositionAtDrawer position, PlateState? plateState, ServiceResponseCode errorStatus,
        ServiceResponseCode lastTaskStatus = ServiceResponseCode.Success)
    {
        Position = position;
        PlateState = plateState;
        ErrorStatus = errorStatus;
        LastTaskStatus = lastTaskStatus;
    }

    public PlatePositionAtDrawer Position { get; }
    public PlateState? PlateState { get; }
    public ServiceResponseCode ErrorStatus { get; }
    public ServiceResponseCode LastTaskStatus { get; }
}
