/*
 * Asks for a barcode scan of one drawer, carrying which slots hold plates; Result stays null until
 * a caller assigns it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Flash.DataModel.Tasks
{
    public sealed class ScanBarcodeTask : TaskBase
    {
        public ScanBarcodeTask(int drawerID, bool[] platesPresence)
        {
            DrawerID     = drawerID;
            PlatesPresence = platesPresence;
        }
        
        public int DrawerID { get; }
        public bool[] PlatesPresence { get; }

        public bool IsCheckingDrawerState { get; set; }
        public List<ScanBarcodeResult> Result { get; set; }

        public override string ToString()
        {
            // A null presence array prints as empty brackets; otherwise it prints like "Drawer Id:
            // 2, Plates: [True, False]".
            var plates = PlatesPresence ?? System.Array.Empty<bool>();
            var platesPresence = string.Join(", ", plates.Select(x => x.ToString()));
            return $"Drawer Id: {DrawerID}, Plates: [{platesPresence}]";
        }
    }
}
