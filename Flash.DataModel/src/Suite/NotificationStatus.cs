namespace Flash.DataModel.Suite;

/// <summary>
/// Plate notifications sent to the Suite (by name).
/// </summary>
public enum NotificationStatus
{
    LOADED,
    RUN_STARTED,
    PRIMING_STARTED,
    PRIMING_COMPLETED,
    CYCLING_STARTED,
    CYCLING_COMPLETED,
    IMAGING_STARTED,
    IMAGING_COMPLETED,
    IMAGE_TRANSFER_STARTED,
    IMAGE_TRANSFER_COMPLETED,
    RUN_COMPLETED,
    RUN_STOPPED,
    REMOVED_FROM_INSTRUMENT
}
