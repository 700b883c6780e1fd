using Flash.DataModel.Plates;

namespace Flash.Features.Business.PlateProcessing.Abstractions;

/// <summary>
/// The drawer slots a stray plate can be put back into.
/// </summary>
public interface IAvailableSlotHelper
{
    IList<PlatePositionAtDrawer> GetAllAvailableSlots();
}
