/*
 * Defines what the rest of the program can do with the hand module. It joins the common module
 * interfaces for state, homing, sequences, self-test, plate tracking and debug info with the
 * hand's own members. These members include its arms, sensors, position, travel limits, gripping,
 * moves and plate store or retrieve operations. Callers that hold only this interface can reach
 * the gripper arm, hand arm and sensors directly, as well as through the higher-level operations.
 */
using System.Collections.Generic;
using Flash.Module.Common;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Module.Common.States;
using Flash.Common.Coordinate;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.Driver.TwoStateArm;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Sensor;
using System;
using Flash.Common.ServiceResponse;

namespace Flash.Module.Hand
{
    public interface IHandModule : IModule<ModuleState>, Flash.DataModel.Modules.IModule, IModuleWithDebugInfos,
        IModuleWithHome, IModuleWithSequence, ISelfTestModule, IModuleWithPlate
    {
        /// <summary>
        /// Raised with the new boolean reading whenever the plate-presence sensor's reading
        /// changes.
        /// </summary>
        event EventHandler<bool> PlatePresenceSensorReadingChanged;
        Axis1DTwoStateArm GripperArm { get; }
        Axis3DArm HandArm { get; }
        bool Free { get; }
        Coordinates Position { get; }
        DetectionSensor PlatePresenceSensor { get; }
        DetectionSensor TeachingSensor { get; }
        IDictionary<string, ISupportSequenceArm> SupportSequenceArms { get; }
        ServiceResponseCode GenericErrorCode { get; }
        
        void Abort();
        void SetFault(ServiceResponseCode errorCode, bool playSoundWhenError);
        Coordinates ClampTargetPosition(Coordinates targetPosition);
        (Coordinates lowerLimit, Coordinates upperLimit) GetTravelLimits();
        (double lowerLimit, double upperLimit) GetZAxisTravelLimitsForImaging();
        void Grip();
        void Grip(double activatedPosition);
        void HomeArm();
        void Initialize();
        bool IsTeachingSensorDetectPlate();
        /// <summary>
        /// Velocity and acceleration default to double.NaN when a caller does not supply them; the
        /// second overload lets a caller set only the sequential-axis flag.
        /// </summary>
        void MoveTo(Coordinates position, double velocity = double.NaN, double acceleration = double.NaN, bool sequentialAxisMove = false);
        void MoveTo(Coordinates position, bool sequentialAxisMove);
        void MoveToScan(PlatePositionAtDrawer position);
        void ReleaseHand();
        void Retrieve(PlatePosition positionFrom);
        void SecureForTransport();
        void ShutDown();
        void Store(PlatePosition positionTo);
        void UnGrip();
    }
}
