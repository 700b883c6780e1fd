/*
 * Plate task statuses numbered 4001 to 4005, inside BaseEnum's TaskStatus block (4000).
 */
using System.ComponentModel;

namespace Flash.DataModel.Database.Enums
{
    public enum PlateTaskStatusEnum
    {
        [Description("Running")]
        Running = 4001,
        [Description("Canceled")]
        Canceled = 4002,
        [Description("Finished")]
        Finished = 4003,
        [Description("Failed")]
        Failed = 4004,
        [Description("Waiting")]
        Waiting = 4005,
    }
}
