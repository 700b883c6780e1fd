/*
 * Holds the cartridge barcode and the thermocycler module name given for a servicing run, both
 * read-only.
 */
namespace Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler.Tasks
{
    public class ThermocyclerServicingCartridgeInfo
    {
        /// <summary>
        /// Maps the constructor arguments onto the two read-only properties without checking them.
        /// </summary>
        public ThermocyclerServicingCartridgeInfo(
            string cyclerModuleName,
            string catridgeBarcode)
        {
            ThermocyclerModuleName = cyclerModuleName;
            CartridgeBarcode = catridgeBarcode;
        }

        public string CartridgeBarcode { get; }

        public string ThermocyclerModuleName { get; }
    }
}
