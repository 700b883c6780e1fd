using System.ComponentModel;

namespace Flash.DataModel.AuditTrail
{
    public enum DrawerButtonSourceAction
    {
        [Description("hardware")]
        Hardware = 0,
        [Description("software")]
        Software = 1
    }
}
