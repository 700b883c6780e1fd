/*
 * Reads and writes the 3D position held in a module sequence by passing both operations to
 * MechanicalResultSequenceGenerator. RunAsync does no work and returns a task that has already
 * completed.
 */
using Flash.Configuration.Sequence;
using Flash.Common.Coordinate;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.Common;
using System.Threading.Tasks;

namespace Flash.Features.Business.Maintenance.Calibration.Core.TransportLock.Concrete;

public sealed class TransportLockCalibrationCommand : ICommand
{
    public Position3D GetPosition(ModuleSequence secureForTransport)
    {
        var position = MechanicalResultSequenceGenerator.GetSequence3DPosition(secureForTransport);

        return position;
    }

    /// <summary>
    /// Returns the same sequence object it was given, not a new one, so callers can chain the
    /// result.
    /// </summary>
    public ModuleSequence SetPosition(ModuleSequence secureForTransport, Coordinates teachingResults)
    {
        MechanicalResultSequenceGenerator.SetSequence3DPosition(secureForTransport, teachingResults);

        return secureForTransport;
    }

    public Task RunAsync()
    {
        return Task.CompletedTask;
    }
}
