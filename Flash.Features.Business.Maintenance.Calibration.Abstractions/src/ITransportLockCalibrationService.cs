using Flash.Common.Coordinate;
using Flash.Configuration.Sequence;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Reads and sets the hand position of the transport-lock sequence.
/// </summary>
public interface ITransportLockCalibrationService
{
    ModuleSequence SetTransportLockCalibrationPosition(ModuleSequence secureForTransport, Coordinates teachingResults);

    Position3D GetTransportLockCalibrationPosition(ModuleSequence secureForTransport);
}
