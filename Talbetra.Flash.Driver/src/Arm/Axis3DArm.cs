using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Common.Coordinate;
using Talbetra.Flash.Common.Logger;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// An arm of three linear axes X, Y and Z (the hand), positioned by <see cref="Coordinates"/>.
/// </summary>
public class Axis3DArm : ArmBase, ISupportSequenceArm
{
    public Axis3DArm(ArmSetting setting, ICSWLogger logger) : base(setting, logger)
    {
    }

    /// <summary>
    /// Current position of the axes the arm has, in user units.
    /// </summary>
    public Coordinates Position
    {
        get
        {
            var position = new Coordinates();
            foreach (var (axis, armAxis) in AxesOf(null))
                position[axis] = Motors[armAxis].Position;
            return position;
        }
    }

    /// <summary>
    /// Moves every axis the target holds; one after the other (waiting for each) or all at once.
    /// </summary>
    public void MoveAbsolute(Coordinates position, double velocity = double.NaN, double acceleration = double.NaN, bool sequentialAxesMove = false)
    {
        var axes = AxesOf(position).ToList();
        var moved = new List<ArmAxes>();

        InvokeMoveStarted();
        try
        {
            foreach (var (axis, armAxis) in axes)
            {
                MoveAbsolute(armAxis, position[axis], velocity, acceleration, false);
                moved.Add(armAxis);

                if (sequentialAxesMove)
                    Wait(armAxis);
            }

            if (!sequentialAxesMove)
                Wait(moved.ToArray());
        }
        catch (Exception ex)
        {
            _logger.LogException(ex.Message, ex);

            if (ex is TimeoutException || moved.Count == 0)
                throw;

            StopMove(moved.ToArray());
            Wait(moved.ToArray());
            throw;
        }

        InvokeMoveStopped();
    }

    public void MoveUnconditionally(ArmAxes axis, double distance, double velocity = double.NaN, double acceleration = double.NaN)
    {
        Motors[axis].MoveUnconditionally(distance, velocity, acceleration, false);
        Wait(axis);
    }

    /// <summary>
    /// The target with every axis kept within that motor's travel limits.
    /// </summary>
    public Coordinates ClampTargetPosition(Coordinates targetPosition)
    {
        var clamped = new Coordinates();
        foreach (var axis in targetPosition.Axes)
        {
            var value = targetPosition[axis];
            if (Enum.TryParse(axis.ToString(), out ArmAxes armAxis) && Motors.TryGetValue(armAxis, out var motor))
            {
                motor.GetTravelLimits(out var min, out var max);
                value = Math.Clamp(value, Math.Min(min, max), Math.Max(min, max));
            }

            clamped[axis] = value;
        }

        return clamped;
    }

    public void GetTravelLimits(out Coordinates lowerLimit, out Coordinates upperLimit)
    {
        lowerLimit = new Coordinates();
        upperLimit = new Coordinates();

        foreach (var (axis, armAxis) in AxesOf(null))
        {
            Motors[armAxis].GetTravelLimits(out var min, out var max);
            lowerLimit[axis] = min;
            upperLimit[axis] = max;
        }
    }

    private IEnumerable<(Axis Axis, ArmAxes ArmAxis)> AxesOf(Coordinates coordinates)
    {
        foreach (var axis in coordinates?.Axes ?? new[] { Axis.X, Axis.Y, Axis.Z })
        {
            if (Enum.TryParse(axis.ToString(), out ArmAxes armAxis) && Motors.ContainsKey(armAxis))
                yield return (axis, armAxis);
        }
    }
}
