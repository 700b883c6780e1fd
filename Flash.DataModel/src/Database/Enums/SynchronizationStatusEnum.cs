namespace Flash.DataModel.Database.Enums
{
    /// <summary>
    ///     State of a task queued for synchronisation with the Suite.
    /// </summary>
    public enum SynchronizationStatusEnum
    {
        NotStarted,
        Queued,
        TransferredToServer,
        NotFinishedInTime,
        TaskAborted,
        TaskPurged
    }
}
