using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flash.Common.Coordinate;
using Flash.Common.Instrument;
using Flash.Common.ServiceResponse;
using Flash.Configuration.Sequence;
using Flash.DataModel.EventArguments;
using Flash.DataModel.MechanicalTeaching;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Module.Hand;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand.Concrete;

/// <summary>
/// Teaches the hand a plate position with its teaching sensor, one axis after the other, each step told to the UI:
/// Z - from the search start height down (Z grows towards the plate) at the nominal plate centre until the sensor
/// sees the plate's top; the rim's height is half the plate's thickness below;
/// X - at the rim's height, from each side inwards to the plate's two side edges (the centre lies between them);
/// Y - at that centre, forwards to the plate's front edge (the centre lies edge-to-middle behind it).
/// Each found edge is corrected by the teaching sensor's offset of its axis. The hand sequences of the target are
/// then made from the sequence templates relative to the taught position.
/// </summary>
public class GripperCalibrationCommand : CommandBase<GripperCalibrationTask, ICommandNotifier>, ICommand, IAbortableCommand
{
    private const string HandSequencePrefix = "HandSequences";
    private readonly IHandModule _handModule;
    private readonly IGripperCalibrationProgressNotifier _progressNotifier;
    private readonly SequenceTemplateList _sequenceTemplates;
    private readonly HandTeachingSettings _teachingSettings;
    private readonly HandTeachingOffset _sensorOffset;
    private readonly PlateReferenceData _plateReference;
    private readonly InstrumentType _instrumentType;
    private readonly List<GripperCalibrationAxis> _calibratedAxis = new();
    private volatile bool _aborted;

    public GripperCalibrationCommand(
        IHandModule handModule,
        GripperCalibrationTask task,
        IGripperCalibrationProgressNotifier progressNotifier,
        SequenceTemplateList sequenceTemplates,
        HandTeachingSettings teachingSettings,
        HandTeachingOffset sensorOffset,
        PlateReferenceData plateReference,
        InstrumentType instrumentType,
        ICSWLogger logger)
        : base(task, null, logger)
    {
        _handModule = handModule;
        _progressNotifier = progressNotifier;
        _sequenceTemplates = sequenceTemplates;
        _teachingSettings = teachingSettings;
        _sensorOffset = sensorOffset;
        _plateReference = plateReference;
        _instrumentType = instrumentType;
    }

    public GripperCalibrationTask CurrentTask => CommandTask;

    /// <summary>
    /// The axes taught so far.
    /// </summary>
    public IList<GripperCalibrationAxis> CalibratedAxis
    {
        get
        {
            lock (_calibratedAxis)
            {
                return _calibratedAxis.ToList();
            }
        }
    }

    /// <summary>
    /// The task, whose sequences are set once the teaching completed.
    /// </summary>
    public GripperCalibrationTask GetResult() => CommandTask;

    public Task RunAsync()
    {
        _handModule.BookedBy = this;
        NotifyTaskStart();

        return Task.Run(() =>
        {
            try
            {
                _logger.LogInfo($"{this} started ({_instrumentType}).");
                var taught = Teach();
                CommandTask.Sequences = MechanicalResultSequenceGenerator.GenerateSequences(
                    _sequenceTemplates, HandSequencePrefix, CommandTask.SequenceSuffix, taught);
                CommandTask.State = TaskState.Completed;
                _logger.LogInfo($"{this} taught {taught}.");
            }
            catch (OperationCanceledException)
            {
                CommandTask.State = TaskState.Abort;
                _logger.LogWarn($"{this} aborted.");
            }
            catch (Exception err)
            {
                HandleError(err);
            }
            finally
            {
                NotifyTaskEnd();
                _handModule.BookedBy = null;
            }
        });
    }

    /// <summary>
    /// Stops the teaching before its next step.
    /// </summary>
    public void Abort()
    {
        _aborted = true;
    }

    public override string ToString() => $"Hand teaching at {CommandTask.TargetCalibration}";

    private Coordinates Teach()
    {
        var start = _teachingSettings.InitialPosition;
        var offset = _teachingSettings.SearchStartPositionOffset;
        var radius = _teachingSettings.MaxSearchRadius;
        var x1Start = start[Axis.X1] + offset.X1;
        var x2Start = start[Axis.X2] + offset.X2;
        var yStart = start[Axis.Y] + offset.Y;
        var nominalX = (x1Start + x2Start) / 2;
        var nominalY = yStart + _plateReference.EdgeToMiddle;

        var z = TeachAxis(GripperCalibrationAxis.Z, () =>
        {
            var lowestZ = _handModule.GetTravelLimits().upperLimit[Axis.Z];
            var top = SearchEdge(new Coordinates(Axis.X, nominalX, Axis.Y, nominalY, Axis.Z, offset.Z), Axis.Z, 1, lowestZ - offset.Z);
            return top + _sensorOffset.Z + _plateReference.Thickness / 2;
        });

        var x = TeachAxis(GripperCalibrationAxis.X, () =>
        {
            MoveAbove(nominalX, nominalY, offset.Z);
            var left = SearchEdge(new Coordinates(Axis.X, x1Start, Axis.Y, nominalY, Axis.Z, z), Axis.X, 1, radius[Axis.X1]) + _sensorOffset.X1;
            MoveAbove(x1Start, nominalY, offset.Z);
            MoveAbove(x2Start, nominalY, offset.Z);
            var right = SearchEdge(new Coordinates(Axis.X, x2Start, Axis.Y, nominalY, Axis.Z, z), Axis.X, -1, radius[Axis.X2]) + _sensorOffset.X2;
            MoveAbove(x2Start, nominalY, offset.Z);
            return (left + right) / 2;
        });

        var y = TeachAxis(GripperCalibrationAxis.Y, () =>
        {
            MoveAbove(x, yStart, offset.Z);
            var edge = SearchEdge(new Coordinates(Axis.X, x, Axis.Y, yStart, Axis.Z, z), Axis.Y, 1, radius[Axis.Y]);
            MoveAbove(x, yStart, offset.Z);
            return edge + _sensorOffset.Y + _plateReference.SensorToMiddle + _plateReference.EdgeToMiddle;
        });

        return new Coordinates(Axis.X, Math.Round(x, 3), Axis.Y, Math.Round(y, 3), Axis.Z, Math.Round(z, 3));
    }

    private double TeachAxis(GripperCalibrationAxis axis, Func<double> teach)
    {
        Notify(axis, GripperCalibrationStatus.Start);
        var value = teach();
        lock (_calibratedAxis)
        {
            _calibratedAxis.Add(axis);
        }

        Notify(axis, GripperCalibrationStatus.End);
        _logger.LogInfo($"{this}: {axis} = {value}");
        return value;
    }

    /// <summary>
    /// Moves from <paramref name="from"/> in steps of the search step along <paramref name="axis"/> until the
    /// teaching sensor sees the plate; the position of the axis there.
    /// </summary>
    private double SearchEdge(Coordinates from, Axis axis, int direction, double searchRadius)
    {
        var step = _teachingSettings.SearchStepSize;
        for (var distance = 0.0; distance <= searchRadius; distance += step)
        {
            ThrowIfAborted();
            var position = new Coordinates(Axis.X, from[Axis.X], Axis.Y, from[Axis.Y], Axis.Z, from[Axis.Z]);
            position[axis] = from[axis] + direction * distance;
            _handModule.MoveTo(position, distance == 0);
            if (_handModule.IsTeachingSensorDetectPlate())
            {
                return position[axis];
            }
        }

        throw new ServiceResponseException(
            $"{this}: no plate edge along {axis} within {searchRadius} from {from}.", ServiceResponseCode.TeachingPlateNotFound);
    }

    private void MoveAbove(double x, double y, double safeZ)
    {
        ThrowIfAborted();
        _handModule.MoveTo(new Coordinates(Axis.X, x, Axis.Y, y, Axis.Z, safeZ), true);
    }

    private void ThrowIfAborted()
    {
        if (_aborted)
        {
            throw new OperationCanceledException();
        }
    }

    private void Notify(GripperCalibrationAxis axis, GripperCalibrationStatus status)
    {
        var args = CommandTask.TargetCalibration is PlatePositionAtDrawer atDrawer
            ? new GripperAxisCalibrationAtDrawerArgs(atDrawer.Module.Name, atDrawer.DrawerSlot)
            : new GripperAxisCalibrationArgs(CommandTask.TargetCalibration.Module.Name);
        args.SetAxisAndStatus(axis, status);
        _progressNotifier?.NotifyGripperCalibrationAxis(args);
    }
}
