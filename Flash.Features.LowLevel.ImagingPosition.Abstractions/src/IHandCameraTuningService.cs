namespace Flash.Features.LowLevel.ImagingPosition.Abstractions;

/// <summary>
/// The hand camera tuning behind the imaging positions.
/// </summary>
public interface IHandCameraTuningService
{
    /// <summary>
    /// Computes the plate-to-hand mapping again from the current hand camera tuning.
    /// </summary>
    void ReCalculateTransformationMatrix();
}
