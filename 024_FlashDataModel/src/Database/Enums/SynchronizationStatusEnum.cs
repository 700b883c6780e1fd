using System.ComponentModel;

namespace Flash.DataModel.Database.Enums
{
    public enum SynchronizationStatusEnum
    {
        [Description("Not Started")]
        NotStarted = 5101,
        [Description("Queued")]
        Queued = 5102,
        [Description("Transferred To Server")]
        TransferredToServer = 5103,
        [Description("Not Finished In Time")]
        NotFinishedInTime = 5104,
        [Description("Task Aborted")]
        TaskAborted = 5105,
        [Description("Task Purged")]
        TaskPurged = 5106
    }
}
