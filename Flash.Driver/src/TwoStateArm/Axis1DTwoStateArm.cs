/*
 * Drives one chosen axis of a two-state arm through the actuators held by TwoStateArmBase.
 * Activate and Deactivate set the actuator to true or false and then wait on that axis, except
 * Activate(position), which does not wait. The fully-activated and fully-deactivated checks need a
 * homed actuator that is not moving. Moves that take an axis can reach any entry in
 * TwoStateActuators, log and rethrow failures, and wait only when asked; the axis-less
 * MoveAbsolute and MoveRelative forward to them for the stored axis and then always wait.
 */
using System;
using Flash.Driver.TwoStateActuator;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.TwoStateArm;

namespace Flash.Driver.TwoStateArm
{
    public class Axis1DTwoStateArm: TwoStateArmBase, ISupportSequenceArm
    {
        /// <summary>
        /// Defaults to the enum's zero value when no axis is passed.
        /// </summary>
        private readonly ArmAxes _axis;

        public Axis1DTwoStateArm(TwoStateArmSetting setting, ICSWLogger logger, ArmAxes axis = default) : base(setting, logger)
        {
            _axis = axis;
        }

        /// <summary>
        /// Looked up in TwoStateActuators on every access rather than cached.
        /// </summary>
        public FlashTwoStateActuator Actuator => TwoStateActuators[_axis];

        public override void Activate()
        {
            Actuator.SetValue(true);
            Wait(_axis);
        }

        public override void Activate(double velocity, double acceleration)
        {
            Actuator.SetValue(true, velocity, acceleration);
            Wait(_axis);
        }

        public override void Activate(double activatedPosition)
        {
            // Unlike the other Activate overloads, this one does not call Wait.
            Actuator.SetValue(true, activatedPosition);
        }

        public override void Deactivate()
        {
            Actuator.SetValue(false);
            Wait(_axis);
        }

        public override void Deactivate(double velocity, double acceleration)
        {
            Actuator.SetValue(false, velocity, acceleration);
            Wait(_axis);
        }

        public override bool IsActivatedFlag()
        {
            // Always throws; use IsFullyActivated or IsFullyDeactivated instead.
            throw new NotSupportedException();
        }

        public override bool IsFullyActivated()
        {
            // An unhomed actuator makes both IsFullyActivated and IsFullyDeactivated return false.
            if( !Actuator.IsHomed())
                return false;
            return !IsMoving() && Actuator.IsFullyActivated;
        }

        public override bool IsFullyDeactivated()
        {
            if (!Actuator.IsHomed())
                return false;
            return !IsMoving() && !Actuator.IsFullyActivated;
        }

        public override bool IsHomed()
        {
            return Actuator.IsHomed();
        }

        public override bool IsMoving()
        {
            return Actuator.IsMoving;
        }

        public void MoveAbsolute(ArmAxes axis, double position, double velocity = double.NaN, double acceleration = double.NaN, bool wait = false)
        {
            try
            {
                // The actuator is told not to wait; waiting, when requested, goes through the base
                // class Wait(axis).
                TwoStateActuators[axis].MoveAbsolute(position, velocity, acceleration, false);

                if (wait)
                    Wait(axis);
            }
            catch (Exception exc)
            {
                _logger.LogException(exc.Message, exc);
                // The bare throw keeps the original stack trace after the exception is logged.
                throw;
            }
        }

        public void MoveAbsolute(double position, double velocity, double acceleration)
        {
            // The wait argument defaults to false, so the explicit Wait afterwards is what blocks.
            MoveAbsolute(_axis, position, velocity, acceleration);
            Wait(_axis);
        }

        public void MoveToLimitSwitch(ArmAxes axis, bool direction, double velocity, double acceleration, bool wait = true)
        {
            try
            {
                // Here the wait flag is passed to the actuator as well, and when true, Wait(axis)
                // also runs afterwards.
                TwoStateActuators[axis].MoveToLimitSwitch(direction, velocity, acceleration, wait);

                if (wait)
                    Wait(axis);
            }
            catch (Exception exc)
            {
                _logger.LogException(exc.Message, exc);
                throw;
            }
        }

        public void MoveRelative(double offset, double velocity = double.NaN, double acceleration = double.NaN)
        {
            MoveRelative(_axis, offset, velocity, acceleration);
            Wait(_axis);
        }

        public void MoveRelative(ArmAxes axis, double offset, double velocity = double.NaN, double acceleration = double.NaN, bool wait = false)
        {
            try
            {
                TwoStateActuators[axis].MoveRelative(offset, velocity, acceleration, false);

                if (wait)
                    Wait(axis);
            }
            catch (Exception exc)
            {
                _logger.LogException(exc.Message, exc);
                throw;
            }
        }

        public void Stop(ArmAxes axis)
        {
            TwoStateActuators[axis].Stop();
        }

        public void Stop()
        {
            Actuator.Stop();
        }
    }
}
