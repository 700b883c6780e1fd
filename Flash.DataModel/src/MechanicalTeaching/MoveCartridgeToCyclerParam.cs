/*
 * Mutable parameter pair of a cartridge barcode and a module name.
 */
namespace Flash.DataModel.MechanicalTeaching
{
    public sealed class MoveCartridgeToCyclerParam
    {
        public string Barcode { get; set; }
        public string ModuleName { get; set; }
    }
}
