using System.Collections.Generic;
using Flash.DataModel.Microplate;
using Flash.DataModel.Tasks;

namespace Flash.DataModel.Plates;

public interface IPlateInfo
{
    string Uuid { get; set; }
    string Barcode { get; }
    string RunSequenceBy { get; set; }
    IMicroplateReference MicroplateReference { get; set; }
    int Priority { get; set; }
    PlatePosition CurrentPosition { get; set; }
    PlatePositionAtDrawer InitialPositionAtDrawer { get; }
    IEnumerable<TaskWithPlateBase> RemainingTask { get; }
}
