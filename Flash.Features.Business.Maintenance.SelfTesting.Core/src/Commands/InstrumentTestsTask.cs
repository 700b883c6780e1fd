/*
 * A TaskBase subclass that carries one instrument test run: its test type, an optional drawer
 * slot, and a report list created empty in the constructor.
 */
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands
{
    internal sealed class InstrumentTestsTask : TaskBase
    {
        public InstrumentTestsTask(InstrumentTestType type, PlatePositionAtDrawer? drawerPos)
        {
            Reports = new List<InstrumentTestReport>();
            Type = type;
            DrawerPlatePos = drawerPos;
        }

        /// <summary>
        /// Get-only, so the list instance is fixed while its contents can still be added to.
        /// </summary>
        public List<InstrumentTestReport> Reports { get; }

        public PlatePositionAtDrawer? DrawerPlatePos { get; }
        public InstrumentTestType Type { get; }
    }
}
