/*
 * Reasons for a plate task state change, numbered 4101 to 4104 under BaseEnum.StateChange (4100).
 */
using System.ComponentModel;

namespace Flash.DataModel.Database.Enums
{
    public enum StateChangeEnum
    {
        [Description("Pipeline")]
        Pipeline = 4101,
        [Description("User Triggered")]
        UserTriggered = 4102,
        [Description("SW Collapsed")]
        SWCollapsed = 4103,
        [Description(" HW Error")]
        HWError = 4104
    }
}
