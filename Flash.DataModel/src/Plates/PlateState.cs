namespace Flash.DataModel.Plates;

/// <summary>
/// Execution state of a plate (serialised by name).
/// </summary>
public enum PlateState
{
    Idle,
    RunRequested,
    Running,
    Completed,
    Aborting,
    Aborted,
    ReadyToAbort,
    Canceled,
    Error,
    Failed,
    BadPlate,
    TipsRemoved,
    ProcessedAndRemovedFromDrawer,
    RUN_REQUESTED,
    RUNNING,
    RUN_COMPLETED,
    ABORT_REQUESTED,
    ABORTED,
    ABORT_FAILED,
    STOP_REQUESTED,
    STOPPED,
    STOP_FAILED
}
