using Flash.Common.Coordinate;
using Flash.Configuration.Sequence;
using Flash.Features.Business.Maintenance.Calibration.Core.TransportLock;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.Common.Maintenance.Operator;
using Flash.Storages.Cache.Abstractions;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

public class CalibrationRulesTests
{
    [Fact]
    public void TransportLockPositionSavedIsReadBack()
    {
        var service = new TransportLockCalibrationService(new MaintenanceCommandContainer());
        var sequence = new ModuleSequence { Sequences = new Sequence[] { new SequenceMultiAxisArmMove { ArmName = "Hand", PositionXYZR = "0,0,0" } } };

        service.SetTransportLockCalibrationPosition(sequence, new Coordinates(Axis.X, 101.5, Axis.Y, 20.25, Axis.Z, -3));
        var position = service.GetTransportLockCalibrationPosition(sequence);

        Assert.Equal((101.5, 20.25, -3.0), (position.X, position.Y, position.Z));
    }

    [Fact]
    public void TemplateStepsMoveRelativeToTheTaughtPositionUnlessAbsolute()
    {
        var template = new SequenceTemplate
        {
            Name = "RollCalibration",
            Steps = new List<SequenceTemplateData>
            {
                new() { Sequence = new SequenceMotorMove { MotorName = "Roller0", Position = 2 } },
                new() { Absolute = true, Sequence = new SequenceMotorMove { MotorName = "Roller0", Position = 5 } }
            }
        };

        var sequences = MechanicalResultSequenceGenerator.GenerateSequences(new[] { template }, "PrimerRoller", "", new Coordinates(new Dictionary<Axis, double> { [Axis.Roller0] = 10 }));

        var moves = sequences[SequenceCacheKey.PrimerRollerRollCalibration].Sequences!.Cast<SequenceMotorMove>();
        Assert.Equal(new[] { 12.0, 5.0 }, moves.Select(m => m.Position));
    }
}
