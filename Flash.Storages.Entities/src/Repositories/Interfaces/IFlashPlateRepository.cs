using Flash.DataModel.Suite;

namespace Flash.Storages.Entities.Repositories.Interfaces;

/// <summary>
/// The plates known to the instrument.
/// </summary>
public interface IFlashPlateRepository
{
    Task<int?> GetFlashPlateId(string uuid);

    /// <summary>Adds the plate, or updates its barcode and info.</summary>
    Task<int> SavePlateAsync(FlashPlateInfo plateInfo);
}
