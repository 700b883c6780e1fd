/*
 * Immutable snapshots of gripper calibration for one named module, listing its calibrated axes and
 * a service error code.
 */
using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.DataModel.MechanicalTeaching;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

/// <summary>
/// Record equality compares CalibratedAxis by list reference, not by its items.
/// </summary>
public record GripperCalibrationState(
    string ModuleName,
    IList<GripperCalibrationAxis> CalibratedAxis,
    ServiceResponseCode ErrorCode);

/// <summary>
/// Adds a drawer Slot and can still be passed wherever the base state is expected.
/// </summary>
public record GripperCalibrationStateAtDrawer(
    string ModuleName,
    IList<GripperCalibrationAxis> CalibratedAxis,
    int Slot,
    ServiceResponseCode ErrorCode) 
    : GripperCalibrationState(ModuleName, CalibratedAxis, ErrorCode);
