/*
 * Immutable snapshot of roll calibration with the same fields as the filling state, but a separate
 * record type, so the two never compare equal.
 */
using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models; 

public record RollCalibrationState(
    bool IsCalibrating,
    bool IsPlateDetected,
    bool IsUnClamped,
    ServiceResponseCode Status, 
    double? Result);
