using Flash.Common.Coordinate;

namespace Flash.Features.LowLevel.ImagingPosition.Abstractions;

/// <summary>
/// Where the hand must stand to image a point of the plate.
/// </summary>
public interface IImagingHandPositionService
{
    /// <summary>
    /// The hand position for a position on the plate; <paramref name="recalculateMatrix"/> re-reads the
    /// hand camera tuning first (otherwise the last computed mapping is used).
    /// </summary>
    Position3D GetImagingPos(Position3D wellPositionAtPlate, bool recalculateMatrix);
}
