/*
 * Holds what is known about one plate: barcode, labware reference, tasks still to run and the
 * drawer slot it started in, all given to the constructor. Uuid, RunSequenceBy, Priority and
 * CurrentPosition are assigned later and stay null or 0 until then. Of the constructor values,
 * only MicroplateReference can be replaced afterwards.
 */
using System.Collections.Generic;
using Flash.DataModel.Microplate;
using Flash.DataModel.Tasks;

namespace Flash.DataModel.Plates;

public sealed class PlateInfo : IPlateInfo
{
    public PlateInfo(
        string barcode,
        IMicroplateReference microplateReference,
        IEnumerable<TaskWithPlateBase> tasks,
        PlatePositionAtDrawer initialPosition)
    {
        Barcode = barcode;
        MicroplateReference = microplateReference;
        RemainingTask = tasks;
        InitialPositionAtDrawer = initialPosition;
    }

    public string Uuid { get; set; }

    public string Barcode { get; }

    public string RunSequenceBy { get; set; }

    public IMicroplateReference MicroplateReference { get; set; }

    public int Priority { get; set; }

    public PlatePosition CurrentPosition { get; set; }

    public PlatePositionAtDrawer InitialPositionAtDrawer { get; }

    public IEnumerable<TaskWithPlateBase> RemainingTask { get; }
}
