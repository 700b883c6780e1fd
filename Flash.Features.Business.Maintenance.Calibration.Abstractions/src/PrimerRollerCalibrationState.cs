/*
 * Combines filling and roll calibration in one immutable snapshot: the plate detected and
 * unclamped flags are shared, while each step keeps its own running flag, nullable result and
 * status.
 */
using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

public record PrimerRollerCalibrationState(
    bool IsPlateDetected,
    bool IsUnclamped,
    bool IsFillingCalibrating,
    double? FillingResult,
    ServiceResponseCode FillingStatus,
    bool IsRollCalibrating,
    double? RollResult,
    ServiceResponseCode RollStatus);
