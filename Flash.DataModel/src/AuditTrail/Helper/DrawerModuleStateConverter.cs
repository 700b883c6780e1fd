using Flash.DataModel.Modules;

namespace Flash.DataModel.AuditTrail.Helper
{
    public static class DrawerModuleStateConverter
    {
        public static DrawerState ConvertToDrawerState(this DrawerModuleState state)
        {
            switch (state)
            {
                case DrawerModuleState.Retracted:
                    return DrawerState.Open;
                case DrawerModuleState.Ejected: 
                    return DrawerState.Close;
            }

            return DrawerState.Other;
        }
    }
}
