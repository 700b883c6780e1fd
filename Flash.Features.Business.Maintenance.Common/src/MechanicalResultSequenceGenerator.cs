using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Flash.Common.Coordinate;
using Flash.Configuration.Sequence;
using Flash.Storages.Cache.Abstractions;

namespace Flash.Features.Business.Maintenance.Common;

/// <summary>
/// Turns taught positions into sequence files and reads them back. A sequence template step that is not
/// absolute moves relative to the taught position (taught value of its axis + the template's value); an
/// absolute step is copied as it is. A template named N of module prefix P and suffix S becomes the
/// sequence file of key P + N + S (e.g. "PrimerRoller" + "RollCalibration" = PrimerRollerRollCalibration).
/// </summary>
public static class MechanicalResultSequenceGenerator
{
    private static readonly XmlSerializer Serializer = new(typeof(ModuleSequence));

    public static IDictionary<SequenceCacheKey, ModuleSequence> GenerateSequences(
        IEnumerable<SequenceTemplate> templates, string modulePrefix, string suffix, Coordinates taughtPosition)
    {
        var result = new Dictionary<SequenceCacheKey, ModuleSequence>();
        foreach (var template in templates)
        {
            var key = Enum.Parse<SequenceCacheKey>(modulePrefix + template.Name + suffix);
            var sequences = template.Steps.Select(step =>
            {
                var sequence = Copy(step.Sequence);
                if (!step.Absolute)
                {
                    Offset(sequence, taughtPosition);
                }

                return sequence;
            }).ToArray();
            result[key] = new ModuleSequence { Sequences = sequences, SequenceFileName = template.Name };
        }

        return result;
    }

    /// <summary>
    /// X, Y, Z of the sequence's first multi-axis arm move, or of its X, Y and Z motor moves.
    /// </summary>
    public static Position3D GetSequence3DPosition(ModuleSequence sequence)
    {
        var armMove = sequence.Sequences?.OfType<SequenceMultiAxisArmMove>().FirstOrDefault();
        if (armMove != null)
        {
            var position = armMove.Position;
            return new Position3D(position[Axis.X], position[Axis.Y], position[Axis.Z]);
        }

        var moves = sequence.Sequences?.OfType<SequenceMotorMove>().ToList() ?? new List<SequenceMotorMove>();
        double Of(Axis axis) => moves.LastOrDefault(m => m.MotorName == axis.ToString())?.Position
                                ?? throw new InvalidDataException($"Sequence {sequence} has no move of axis {axis}.");
        return new Position3D(Of(Axis.X), Of(Axis.Y), Of(Axis.Z));
    }

    /// <summary>
    /// Writes X, Y, Z into the same moves <see cref="GetSequence3DPosition"/> reads.
    /// </summary>
    public static void SetSequence3DPosition(ModuleSequence sequence, Coordinates position)
    {
        var armMove = sequence.Sequences?.OfType<SequenceMultiAxisArmMove>().FirstOrDefault();
        if (armMove != null)
        {
            var current = armMove.Position;
            foreach (var axis in new[] { Axis.X, Axis.Y, Axis.Z })
            {
                current[axis] = position[axis];
            }

            armMove.PositionXYZR = Format(current);
            return;
        }

        foreach (var move in sequence.Sequences?.OfType<SequenceMotorMove>() ?? Enumerable.Empty<SequenceMotorMove>())
        {
            if (Enum.TryParse<Axis>(move.MotorName, out var axis) && axis is Axis.X or Axis.Y or Axis.Z && position.HasAxis(axis))
            {
                move.Position = position[axis];
            }
        }
    }

    private static void Offset(Sequence sequence, Coordinates taughtPosition)
    {
        switch (sequence)
        {
            case SequenceMotorMove move when Enum.TryParse<Axis>(move.MotorName, out var axis) && taughtPosition.HasAxis(axis):
                move.Position += taughtPosition[axis];
                break;
            case SequenceMultiAxisArmMove armMove:
                var position = armMove.Position;
                foreach (var axis in position.Axes.Where(taughtPosition.HasAxis).ToList())
                {
                    position[axis] += taughtPosition[axis];
                }

                armMove.PositionXYZR = Format(position);
                break;
        }
    }

    private static string Format(Coordinates position) =>
        string.Join(",", position.Axes.Select(a => position[a].ToString(CultureInfo.InvariantCulture)));

    private static Sequence Copy(Sequence sequence)
    {
        using var stream = new MemoryStream();
        Serializer.Serialize(stream, new ModuleSequence { Sequences = new[] { sequence } });
        stream.Position = 0;
        return ((ModuleSequence)Serializer.Deserialize(stream)!).Sequences![0];
    }
}
