/*
 * Category codes for lookup values. PlateTaskStatusEnum (4001–4005), StateChangeEnum (4101–4104)
 * and SynchronizationActivityEnum (5001–5010) number their members just above TaskStatus,
 * StateChange and SynchronizationActivity.
 */
using System.ComponentModel;

namespace Flash.DataModel.Database.Enums
{

    public enum BaseEnum
    {
        [Description("Master: Task Type of Current Profile")]
        ProfileType = 1000,
        [Description("Master: Plate Task Status")]
        TaskStatus = 4000,
        [Description("Master: Reason for Plate Task State Change")]
        StateChange = 4100,
        [Description("Master: Synchronization Activity")]
        SynchronizationActivity = 5000,
        [Description("Master: Synchronization Status")]
        SynchronizationStatus = 5100,
        [Description("Slave: Synchronization Audit")]
        SynchronizationAudit = 6000,
        [Description("Master: Supported Role")]
        SupportedRole = 9000
    }
}
