using System.Threading;
using Flash.Common.Coordinate;
using Flash.DataModel.Microplate;
using Flash.Helpers.Debugging.ExecutionTimeCounters;

namespace Flash.Features.LowLevel.AutoFocus.Abstractions;

public interface ICameraAutoFocusService
{
    FocusPoint DetermineTargetOptimalZPosition(
        MicroplatePos targetPosition,
        Position3D handPosition,
        bool extendSearchRequired,
        IDictionary<MicroplatePos, double> plateBestZPositions,
        IMicroplateReference microplateReference,
        ITimeSubCounterCreator counter,
        CancellationToken cancellationToken);

    void SetupCameraForAutoFocus();

    void RotateToAutoFocusFilters();

    FocusPoint SearchInRange(double range, double step, double zReferencePos, CancellationToken cancellationToken);
}
