using System.ComponentModel;

namespace Flash.DataModel.AuditTrail
{
    public enum DrawerState 
    {
        Other = 0,
        
        [Description("retracted")]
        Close = 1,
        
        [Description("ejected")]
        Open = 2,

        // Name callers use for "neither open nor closed".
        None = Other
    }
}
