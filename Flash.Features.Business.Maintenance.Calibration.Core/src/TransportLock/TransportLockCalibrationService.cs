/*
 * Reaches the transport-lock position in a module sequence through a
 * TransportLockCalibrationCommand stored in an injected command container. The constructor
 * registers such a command only when the container has none. Both methods then look the command up
 * on every call and forward their arguments to its matching get or set operation.
 */
using Flash.Configuration.Sequence;
using Flash.Common.Coordinate;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Core.TransportLock.Concrete;

namespace Flash.Features.Business.Maintenance.Calibration.Core.TransportLock;

public class TransportLockCalibrationService : ITransportLockCalibrationService
{
    private readonly IMaintenanceCommandContainer _commandContainer;

    public TransportLockCalibrationService(IMaintenanceCommandContainer commandContainer)
    {
        _commandContainer = commandContainer;
        // A command of this type that is already registered is kept rather than replaced. That
        // keeps the lookups below from returning null.
        if (_commandContainer.GetCommand<TransportLockCalibrationCommand>() is null)
            _commandContainer.SetCommand(new TransportLockCalibrationCommand());
    }

    public ModuleSequence SetTransportLockCalibrationPosition(ModuleSequence secureForTransport, Coordinates teachingResults)
    {
        var c = _commandContainer.GetCommand<TransportLockCalibrationCommand>();
        return c.SetPosition(secureForTransport, teachingResults);
    }

    public Position3D GetTransportLockCalibrationPosition(ModuleSequence secureForTransport)
    {
        var c = _commandContainer.GetCommand<TransportLockCalibrationCommand>();
        return c.GetPosition(secureForTransport);
    }
}
