/*
 * Moves the arm's two rotary axes to target positions and returns a UTC timestamp for each axis.
 * Each motor is sent its own move command, and the code then either waits after each axis or waits
 * for all axes at the end. Start and stop notifications are raised around the move. If a move
 * fails after at least one axis has started, those axes are stopped before the error is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbetra.Flash.Common.Logger;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// Arm class that has 2 rotating axes.
/// </summary>
public class Rotating2DArm : Axis2DArm
{
    public Rotating2DArm(ArmSetting setting, ICSWLogger logger) : base(setting, logger)
    {

    }

    /// <summary>
    /// Move all axes to the rotational position simultaneously or sequentially.
    /// </summary>
    /// <param name="ledFilterPosition">Target position of Motor.X (i.e. Led Arm) in Rotational Dimensions.</param>
    /// <param name="cameraFilterPosition">Target position of Motor.Y (i.e. Camera Arm) in Rotational Dimensions.</param>
    /// <param name="velocity">Velocity of the movement.</param>
    /// <param name="acceleration">Acceleration of the movement.</param>
    /// <param name="sequentialAxesMove">If true, it will moves the arm sequentially starting from Motor.X.</param>
    public virtual Dictionary<ArmAxes, DateTime> MoveRotational(double ledFilterPosition, double cameraFilterPosition, double velocity = double.NaN, double acceleration = double.NaN, bool sequentialAxesMove = false)
    {
        // Maps each axis to a UTC time; the map is returned only if every move succeeds.
        Dictionary<ArmAxes, DateTime> accessTimeByArm = new();
        var positions = new Dictionary<ArmAxes, double>
        {
            { ArmAxes.X, ledFilterPosition },
            { ArmAxes.Y, cameraFilterPosition }
        };

        InvokeMoveStarted();

        // Records the axes whose move command returned, so cleanup after a failure stops only
        // those axes.
        IList<ArmAxes> axesMoved = new List<ArmAxes>();

        try
        {
            foreach (var pair in positions)
            {
                var position = pair.Value;
                var axis = pair.Key;
                var motor = Motors[axis];
                motor.MoveRotational(position, velocity, acceleration, false);
                axesMoved.Add(axis);

                if (sequentialAxesMove)
                    Wait(axis);

                // In sequential mode this time is taken after the axis's wait returns; in
                // simultaneous mode it is taken when the command is issued, before WaitAll.
                accessTimeByArm.Add(pair.Key, DateTime.UtcNow);
            }

            if (!sequentialAxesMove)
            {
                WaitAll();
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex.Message, ex);

            // A timeout, or a failure before any axis accepted a command, is rethrown without
            // stopping any axis.
            if (ex is TimeoutException || axesMoved.Count == 0)
                throw;

            // In case of exception, stop all arms then wait until they stop.
            StopMove(axesMoved.ToArray());
            Wait(axesMoved.ToArray());
            // The original exception is rethrown, and InvokeMoveStopped is never reached on a
            // failure.
            throw;
        }
        InvokeMoveStopped();
        return accessTimeByArm;
    }
}
