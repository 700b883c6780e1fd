using Flash.DataModel.Plates;

namespace Flash.Features.Business.PlateProcessing.Abstractions;

/// <summary>
/// Keeps the plates in the instrument and, when asked, re-estimates when each running plate will finish
/// (implemented by the plate schedule feature).
/// </summary>
public interface IPlateProgressService
{
    Task UpdatePlatesInInstrument(List<IPlate> plates);

    Task RecalculateEstimations(string reason);
}
