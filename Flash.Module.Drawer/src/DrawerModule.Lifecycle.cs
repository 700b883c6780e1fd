using Flash.DataModel.Modules;

namespace Flash.Module.Drawer
{
    public partial class DrawerModule
    {
        /// <summary>
        /// Homes the drawer arm (drawer retracted) and reads the slots.
        /// </summary>
        public void Home() =>
            StateTransition.Prerequisite
                .Except(DrawerModuleState.NotInitialized, DrawerModuleState.Fault, DrawerModuleState.Activating)
                .Begin(DrawerModuleState.Activating)
                .End(DrawerModuleState.Homed)
                .Execute(PerformHome);

        public void Shutdown() =>
            StateTransition.Prerequisite
                .Except(DrawerModuleState.NotInitialized)
                .End(DrawerModuleState.NotInitialized)
                .Execute(PerformShutdown);
    }
}
