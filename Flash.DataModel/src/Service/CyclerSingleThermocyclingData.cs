/*
 * Pairs a cycler module index with a plate barcode for a single thermocycling run.
 */
namespace Flash.DataModel.Service;

public class CyclerSingleThermocyclingData
{
    public int ModuleIndex { get; set; }

    public string Barcode { get; set; }
}
