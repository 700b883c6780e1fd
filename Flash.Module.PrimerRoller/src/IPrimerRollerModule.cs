/*
 * Declares the contract for a primer roller module. It exposes a multi-target fill arm, a pressure
 * arm, a two-state roller arm and a plate presence sensor. It adds the inherited statistics,
 * debug, clamp, home, sequence, self-test, plate and roller-exchange capabilities, plus direct
 * commands for filling, rolling and tuning the fill arm.
 */
using System.Collections.Generic;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.Driver.PressureArm;
using Flash.Driver.TwoStateArm;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;
using Flash.Module.Common;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Sensor;
using Flash.Common.ServiceResponse;

namespace Flash.Module.PrimerRoller;

public interface IPrimerRollerModule : IModuleWithStatistics<PrimerRollerModuleState>, IModuleWithDebugInfos, IModuleWithClamper,
    IModuleWithHome, IModuleWithSequence, ISelfTestModule, IModuleWithPlate, IExchangeRollerModule
{
    Axis1DMultiTargetArm FillArm { get; }

    Axis1DPressureArm PressureArm { get; }

    Axis1DTwoStateArm RollerArm { get; }

    DetectionSensor PlatePresenceSensor { get; }

    IDictionary<string, ISupportSequenceArm> SupportSequenceArms { get; }

    ServiceResponseCode GenericErrorCode { get; }

    void Abort();
    void Execute(params FlashMotorTarget[] targets);
    void Fill(params FlashMotorTarget[] targets);
    void FillCalibration(params FlashMotorTarget[] targets);
    double GetCurrentFillArmPosition();
    double GetCurrentFillArmPositionN();
    float GetCurrentFillArmTravelCurrent();
    double GetFillArmNativeDistance(double distance);
    void Initialize();
    void PrepareToRoll();
    void Roll(Roller roller = null);
    /// <summary>
    /// The offset is a short, so it must fit in -32768 to 32767.
    /// </summary>
    void SetFillArmHomeOffset(short homeOffset);
    void SetFillArmTravelCurrent(float travelCurrent);
    void Shutdown();
    void ServiceUnClamp();
}

/// <summary>
/// Names the steps a primer roller can run as sequences, with ServiceUnClamp kept separate from the
/// ordinary UnClamp.
/// </summary>
public enum PrimerRollerSequence
{
    Clamp,
    UnClamp,
    PrepareToRoll,
    Roll,
    Escape,
    Home,
    Abort,
    ServiceUnClamp
}
