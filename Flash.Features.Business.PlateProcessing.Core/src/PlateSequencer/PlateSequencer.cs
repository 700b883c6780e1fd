using Flash.Common.ServiceResponse;
using Flash.DataModel.EventArguments;
using Flash.DataModel.Microplate;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Abstractions.RunStepToTaskConverter.RunSteps;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Core.PlateSequencer;

/// <summary>
/// One plate in a drawer slot: its run steps and the tasks made from them, its state and its place in the
/// run order. While the plate runs, its tasks go to the operator one at a time, in run-step order; a task
/// ending in error or abort ends the plate's run.
/// </summary>
public sealed class PlateSequencer : IPlate
{
    private static readonly TaskState[] DoneStates =
    {
        TaskState.Completed, TaskState.Complete, TaskState.Success, TaskState.Successful, TaskState.Finished,
        TaskState.Executed, TaskState.Ended, TaskState.Skipped
    };

    private static readonly TaskState[] AbortedStates =
    {
        TaskState.Aborted, TaskState.Cancelled, TaskState.CancelledDuringTransport, TaskState.TransportAborted,
        TaskState.Interrupted, TaskState.Abort
    };

    private static readonly TaskState[] FailedStates =
    {
        TaskState.Failed, TaskState.Failure, TaskState.Error, TaskState.Errored, TaskState.ProcessErrored,
        TaskState.NotOk, TaskState.TransportError, TaskState.TransportErrored, TaskState.BadPlate
    };

    private readonly ICSWLogger _logger;
    private readonly PlateInfo _plateInfo;
    private List<RunStepTaskPair> _tasks = new();
    private TaskWithPlateBase _taskAtOperator;
    private MovePlateTask _returnTask;
    private EventHandler<PlateStateChangedEventArgs> _plateStateChanged;

    public PlateSequencer(string barcode, IMicroplateReference microplateReference, ServiceResponseCode errorStatus,
        PlatePositionAtDrawer initialPosition, ICSWLogger logger)
    {
        _logger = logger;
        _plateInfo = new PlateInfo(barcode, microplateReference, RemainingTasks(), initialPosition)
        {
            CurrentPosition = initialPosition
        };
        ErrorStatus = errorStatus;
        InitialPosition = initialPosition;
        Metadata = new MicroplateMetadata(barcode);
        ExecutionState = PlateState.Idle;
    }

    /// <summary>
    /// Plate state changes; once every handler is removed the plate counts as unsubscribed.
    /// </summary>
    public event EventHandler<PlateStateChangedEventArgs> PlateStateChanged
    {
        add => _plateStateChanged += value;
        remove
        {
            _plateStateChanged -= value;
            IsUnsubscribed = _plateStateChanged == null;
        }
    }

    public IPlateInfo PlateInfo => _plateInfo;
    public PlatePositionAtDrawer InitialPosition { get; }
    public MicroplateMetadata Metadata { get; }
    public IList<RunStepBase> RunSteps => _tasks.Select(p => p.RunStep).ToList();
    public PlateState ExecutionState { get; private set; }
    public ServiceResponseCode ErrorStatus { get; set; }
    public string RunBy => _plateInfo.RunSequenceBy;
    public bool IsUnsubscribed { get; private set; }
    public bool IsAutomaticSealerUsed { get; private set; }

    /// <summary>
    /// Milliseconds still estimated for the steps not done yet.
    /// </summary>
    public int PlateRemainTime => _tasks.Where(p => !p.RunStep.IsCompleted).Sum(p => Math.Max(0, p.RunStep.EstimatedStepDuration));

    public bool IsRunning() => ExecutionState.IsRunning();

    public bool IsCompleted() => ExecutionState.IsCompleted();

    public void SetUuid(string uuid) => _plateInfo.Uuid = uuid;

    public void SetMicroplateReference(IMicroplateReference microplateReference) =>
        _plateInfo.MicroplateReference = microplateReference;

    /// <summary>
    /// The plate definition may change only while the plate does not run.
    /// </summary>
    public bool IsValidToUpdateMicroPlate() => !IsRunning();

    public void ModifyPriority(int priority) => _plateInfo.Priority = priority;

    /// <summary>
    /// Takes the tasks made from the plate's run steps (in run-step order); refused while the plate runs.
    /// </summary>
    public bool SetTasks(IEnumerable<RunStepTaskPair> tasks, bool isAutomaticSealerUsed)
    {
        if (IsRunning())
        {
            return false;
        }

        _tasks = tasks.OrderBy(p => p.RunStep.Index).ToList();
        _taskAtOperator = null;
        IsAutomaticSealerUsed = isAutomaticSealerUsed;
        return true;
    }

    /// <summary>
    /// Asks the plate to run with the given place in the run order. False when it already runs, has no step
    /// left to do or carries an error (an expired plate may still run).
    /// </summary>
    public bool RunPlate(int priority, string user)
    {
        if (IsRunning() || !_tasks.Any(p => !IsDone(p.Task)) ||
            (ErrorStatus != ServiceResponseCode.Success && ErrorStatus != ServiceResponseCode.PlateBarcodeExpired))
        {
            _logger.LogInfo($"Plate {PlateInfo.Barcode} will not run: state {ExecutionState}, error {ErrorStatus}, steps {_tasks.Count}.");
            return false;
        }

        _plateInfo.Priority = priority;
        _plateInfo.RunSequenceBy = user;
        foreach (var pair in _tasks.Where(p => !IsDone(p.Task)))
        {
            pair.Task.State = TaskState.Queued;
            pair.RunStep.ResetTaskProgress();
        }

        ChangePlateState(PlateState.RunRequested, true);
        return true;
    }

    /// <summary>
    /// The next task for the operator: none while one of the plate's tasks is still at the operator or the
    /// plate does not run; when no step is left the plate completes.
    /// </summary>
    public TaskWithPlateBase TryDequeueNextTask()
    {
        if (!IsRunning() || ExecutionState == PlateState.Aborting || _taskAtOperator != null)
        {
            return null;
        }

        var next = _tasks.FirstOrDefault(p => !IsDone(p.Task));
        if (next == null)
        {
            // a finished plate goes back to its drawer slot before it completes
            _returnTask = _returnTask == null ? new MovePlateTask(_plateInfo) : null;
            if (_returnTask != null)
            {
                return _taskAtOperator = _returnTask;
            }

            ChangePlateState(PlateState.Completed, true);
            return null;
        }

        _taskAtOperator = next.Task;
        if (ExecutionState == PlateState.RunRequested)
        {
            ChangePlateState(PlateState.Running, true);
        }

        return next.Task;
    }

    public RunStepBase GetRunStep(ProgressiveTaskBase task) =>
        _tasks.FirstOrDefault(p => ReferenceEquals(p.Task, task) || p.RunStep.Index == task.RunStepIndex)?.RunStep;

    /// <summary>
    /// Follows the operator's report on one of the plate's tasks: a finished step is marked completed, an
    /// aborted or failed one ends the run.
    /// </summary>
    public void NotifyTaskStateChanged(TaskWithPlateBase task)
    {
        if (!ReferenceEquals(task, _taskAtOperator))
        {
            return;
        }

        if (IsDone(task))
        {
            task.State = TaskState.Completed;
            if (task is ProgressiveTaskBase { TaskProgressInfo: var info })
            {
                info.ElapsedStepTime = info.EstimatedTotalStepTime;
            }

            _taskAtOperator = null;
            if (ExecutionState == PlateState.Aborting)
            {
                ChangePlateState(PlateState.Aborted, true);
            }
        }
        else if (AbortedStates.Contains(task.State))
        {
            _taskAtOperator = null;
            ChangePlateState(PlateState.Aborted, true);
        }
        else if (FailedStates.Contains(task.State))
        {
            _taskAtOperator = null;
            ErrorStatus = task.ErrorCode;
            ChangePlateState(task.State == TaskState.BadPlate ? PlateState.BadPlate : PlateState.Failed, true);
        }
    }

    /// <summary>
    /// Stops the plate's run: it aborts at once when none of its tasks is at the operator or that task has not
    /// started (the operator drops a queued step without a report), otherwise when the operator reports that task
    /// aborted. The plate takes the given priority (-1: keep).
    /// </summary>
    public void AbortPlate(int newPriority)
    {
        if (newPriority >= 0)
        {
            _plateInfo.Priority = newPriority;
        }

        if (_taskAtOperator is ProgressiveTaskBase { State: TaskState.Queued })
        {
            _taskAtOperator = null;
        }

        ChangePlateState(_taskAtOperator == null ? PlateState.Aborted : PlateState.Aborting, true);
    }

    /// <summary>
    /// Back to Idle with every step not yet completed ready to run again.
    /// </summary>
    public void ResetPlateState()
    {
        _taskAtOperator = _returnTask = null;
        foreach (var pair in _tasks.Where(p => !p.RunStep.IsCompleted))
        {
            pair.Task.State = TaskState.Queued;
            pair.RunStep.ResetTaskProgress();
        }

        ChangePlateState(PlateState.Idle, true);
    }

    public void ChangePlateState(PlateState state, bool withNotification)
    {
        if (ExecutionState == state)
        {
            return;
        }

        _logger.LogInfo($"Plate {PlateInfo.Barcode}: {ExecutionState} -> {state}.");
        ExecutionState = state;
        _plateStateChanged?.Invoke(this, new PlateStateChangedEventArgs(this, withNotification));
    }

    private IEnumerable<TaskWithPlateBase> RemainingTasks()
    {
        foreach (var pair in _tasks)
        {
            if (!IsDone(pair.Task))
            {
                yield return pair.Task;
            }
        }
    }

    private static bool IsDone(TaskWithPlateBase task) => DoneStates.Contains(task.State);
}
