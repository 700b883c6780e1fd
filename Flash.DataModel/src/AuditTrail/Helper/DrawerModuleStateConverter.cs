using Flash.DataModel.Modules;

namespace Flash.DataModel.AuditTrail.Helper
{
    public static class DrawerModuleStateConverter
    {
        // From the state a drawer is toggled from: a retracted (homed) drawer is being opened, an ejected one closed.
        public static DrawerState ConvertToDrawerState(this DrawerModuleState state)
        {
            switch (state)
            {
                case DrawerModuleState.Retracted:
                case DrawerModuleState.Homed:
                    return DrawerState.Open;
                case DrawerModuleState.Ejected: 
                    return DrawerState.Close;
            }

            return DrawerState.Other;
        }
    }
}
