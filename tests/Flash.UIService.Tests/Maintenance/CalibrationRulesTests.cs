using Flash.Common.Coordinate;
using Flash.Configuration.Sequence;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.Common.Maintenance.Operator;
using Flash.Storages.Cache.Abstractions;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

public class CalibrationRulesTests
{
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
