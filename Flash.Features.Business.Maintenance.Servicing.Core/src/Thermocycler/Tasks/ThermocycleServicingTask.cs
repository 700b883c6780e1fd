/*
 * Carries the inputs of a thermocycler servicing run: the plate's drawer position and the
 * cartridge information.
 */
namespace Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler.Tasks
{
    using Flash.DataModel.Plates;
    using Flash.DataModel.Tasks;

    public class ThermocycleServicingTask : TaskBase
    {
        /// <summary>
        /// Both values are stored unchanged and exposed through read-only properties.
        /// </summary>
        public ThermocycleServicingTask(PlatePositionAtDrawer platePos, ThermocyclerServicingCartridgeInfo cartridgeInfo)
        {
            this.PlateDrawerPos = platePos;
            this.CartridgeInfo = cartridgeInfo;
        }

        public ThermocyclerServicingCartridgeInfo CartridgeInfo { get; }

        public PlatePositionAtDrawer PlateDrawerPos { get; }
    }
}
