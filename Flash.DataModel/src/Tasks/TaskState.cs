namespace Flash.DataModel.Tasks;

/// <summary>
/// State of a task or run step. Names of several generations of the code are kept; each is its own state.
/// </summary>
public enum TaskState
{
    Queued,
    Waiting,
    WaitingTriggerFromPost,
    Started,
    Running,
    Executing,
    InProcess,
    InProgress,
    Processing,
    Ongoing,
    ProcessRunning,
    Transporting,
    Canceling,
    Abort,
    Completed,
    Complete,
    Executed,
    Finished,
    Ended,
    Success,
    Successful,
    Aborted,
    Cancelled,
    CancelledDuringTransport,
    TransportAborted,
    TransportError,
    TransportErrored,
    Error,
    Errored,
    ProcessErrored,
    Failed,
    Failure,
    NotOk,
    NotCompleted,
    Interrupted,
    Skipped,
    BadPlate,
    Deactivated,
    Idle
}
