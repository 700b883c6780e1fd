/*
 * Immutable snapshot of plate filling calibration; Result is nullable, so a state can carry a
 * Status without any measured value.
 */
using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

public record FillingCalibrationState(
    bool IsCalibrating,
    bool IsPlateDetected,
    bool IsUnClamped,
    ServiceResponseCode Status, 
    double? Result);
