using System.ComponentModel;

namespace Flash.DataModel.AuditTrail
{
    public enum DrawerButtonSourceAction
    {
        [Description("hardware")]
        Hardware = 0,
        [Description("software")]
        Software = 1,

        // Names callers use: pressed on the UI, or not (the drawer's own button).
        [Description("software")]
        UiAction = Software,
        [Description("hardware")]
        None = Hardware
    }
}
