/*
 * Records whether a barcode scan of a drawer is done; JSON without DrawerID yields 0 through
 * Populate.
 */
using Newtonsoft.Json;

namespace Flash.DataModel.Modules;

public class ScanBarcodeOperation
{
    public ScanBarcodeOperation(bool isDone, int drawerId)
    {
        IsDone = isDone;
        DrawerID = drawerId;
    }

    public bool IsDone { get; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int DrawerID { get; }

    public override string ToString()
    {
        return $"Scan Drawer: {DrawerID} IsDone: {IsDone}";
    }
}
