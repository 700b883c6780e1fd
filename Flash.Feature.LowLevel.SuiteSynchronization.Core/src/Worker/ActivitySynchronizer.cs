/*
 * Drains the queue of Flash synchronization tasks, sends each one to the Software Suite through a
 * scoped ISuiteSynchronizationService and records the outcome as a synchronization state in the
 * repository. RunAsync makes one pass: it checks untransferred tasks, waits and returns false
 * while the Suite is disconnected, and otherwise processes each queued task in turn with its own
 * error handling. The cancellable ProcessTask overload bumps a retry counter, waits before
 * repeated attempts and gives up past the configured maximum, then hands off to the dispatch
 * overload. The dispatch overload routes the task by its interface type and maps each failure to
 * either a retry callback with no state change or a NotFinishedInTime state.
 * ProcessTaskImmediatelyAsync enters the dispatch overload directly, skipping the counter, the
 * delay and the retry limit.
 */
using Flash.Configuration;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Enums;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Database.Interface;
using Flash.DataModel.Suite;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Feature.LowLevel.SuiteSynchronization.Abstractions;
using Flash.Feature.LowLevel.SuiteSynchronization.Core.Exceptions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Entities;
using Flash.Storages.Entities.Exceptions;
using Flash.Storages.Entities.LegacyModel;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker
{
    public sealed class ActivitySynchronizer : IActivitySynchronizer
    {
        /// <summary>
        /// Fixed wait applied before any attempt whose counter value exceeds 1; it is also quoted
        /// in the retry log messages, so changing it changes both.
        /// </summary>
        private const int DELAY_BETWEEN_RETRY_IN_SECONDS = 60;

        private readonly ICSWLogger _logger;
        private readonly IDelayer _delayer;
        private readonly IServiceProvider _serviceProvider;
        private readonly ISuiteConnectionStatusService _suiteConnectionStatus;
        private readonly TimeSpan _delayBetweenSuiteConnectionsCheck;
        private readonly int _maxRetryCount;

        public ActivitySynchronizer(
            IDelayer delayer,
            ICacheService cacheService,
            IServiceProvider serviceProvider,
            ICSWLogger logger,
            ISuiteConnectionStatusService suiteConnectionStatus
        )
        {
            _delayer = delayer;
            _serviceProvider = serviceProvider;
            _logger = logger;
            _suiteConnectionStatus = suiteConnectionStatus;
            // Settings are read once from the cached application configuration, so later changes
            // are not seen by this instance; a null SoftwareSuite or Synchronization section makes
            // construction fail.
            SoftwareSuiteSynchronizationSettings synchronizationSettings = cacheService.GetApplicationSettingsConfigJson().SoftwareSuite.Synchronization;
            // PingPeriodBeforeRetry is taken as milliseconds, so 5000 gives a five-second wait
            // while the Suite is disconnected.
            _delayBetweenSuiteConnectionsCheck = TimeSpan.FromMilliseconds(synchronizationSettings.PingPeriodBeforeRetry);
            // Compared with the value UpdateCounterAsync returns; with 3, a task whose counter
            // comes back as 3 or more is cancelled instead of sent.
            _maxRetryCount = synchronizationSettings.MaxRetryNumber;
        }

        /// <summary>
        /// Returns false when the Suite is disconnected or a failure escapes outside the per-task
        /// loop, and true after a full pass or on cancellation.
        /// </summary>
        public async Task<bool> RunAsync(CancellationToken cancellationToken)
        {
            // Forces the rest of the method onto a continuation, so the caller gets the Task back
            // before the synchronous repository work starts.
            await Task.Yield();
            try
            {
                // One DI scope per pass: the repositories and the service share it, and it is
                // disposed when the method leaves, including on the disconnected early return.
                using var scope = _serviceProvider.CreateScope();
                cancellationToken.ThrowIfCancellationRequested();
                var flashTaskRepository = scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>();
                var syncTaskRepository = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();
                var suiteSyncService = scope.ServiceProvider.GetRequiredService<ISuiteSynchronizationService>();
                // Status is sampled once, and that single snapshot drives both the
                // untransferred-task check and the connected branch, so a change mid-pass is only
                // seen on the next call.
                bool isSuiteConnected = _suiteConnectionStatus.IsConnected;
                cancellationToken.ThrowIfCancellationRequested();
                suiteSyncService.CheckNotTransferredSynchronizationTasks(flashTaskRepository, isSuiteConnected);
                cancellationToken.ThrowIfCancellationRequested(); // cancel early after heavy operation in the CheckNotTransferredSynchronizationTasks method
                if (!isSuiteConnected)
                {
                    _logger.LogWarn("Suite connection is not available. Suite synchronization queue will wait.");
                    // Throttles the caller's loop while disconnected; if the delay throws
                    // OperationCanceledException on cancellation, the outer catch returns true.
                    await _delayer.DelayAsync(_delayBetweenSuiteConnectionsCheck, cancellationToken);
                    return false;
                }

                // Tasks are processed one at a time, each to completion before the next, in the
                // order the repository returns them.
                var queuedTasks = flashTaskRepository.GetAllQueuedTasksWithoutAuditTrail();
                cancellationToken.ThrowIfCancellationRequested();
                foreach (IFlashTaskParam taskParam in queuedTasks)
                {
                    int taskId = taskParam.GetId();
                    IDisposable? disposable = null;
                    try
                    {
                        // Captured before processing so the finally block can dispose the task
                        // parameter even when processing throws.
                        disposable = taskParam as IDisposable;
                        await ProcessTask(taskParam, syncTaskRepository, suiteSyncService, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested(); // this catch will stop the execution.
                    }
                    catch (OperationCanceledException e)
                    {
                        _logger.LogException($"Operation was canceled {cancellationToken.IsCancellationRequested}", e);
                        // Cancellation ends the whole pass and leaves the remaining queued tasks
                        // untouched; the finally block still disposes the current task.
                        return true; // execution was canceled
                    }
                    catch (UpdatePurgeDateException e)
                    {
                        // These handlers catch failures that escape ProcessTask, such as state
                        // updates made inside its catch blocks; they only log and move on to the
                        // next task.
                        _logger.LogException($"Fail to update synchronization tasks {taskId}. Failed to update synchronization task purged data. No such entity with id {taskId} in database", e);
                    }
                    catch (SynchronizationTaskChangeStateException e)
                    {
                        _logger.LogException($"Fail to update synchronization tasks {taskId}. Database row was not affected after save.", e);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException("During processing synchronization task unhandled exception was thrown.", e);
                    }
                    finally
                    {
                        DisposeSafe(disposable);
                    }
                }
                return true;
            }
            catch (OperationCanceledException e)
            {
                _logger.LogException($"Operation was canceled {cancellationToken.IsCancellationRequested}", e);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException("Exception occurred while processing activity task.", ex);
                // Exceptions reaching here come from scope creation, service resolution, the
                // untransferred check or the queue query, not from individual tasks.
                return false;
            }
        }

        /// <summary>
        /// Runs one task outside the queue loop, with its own scope and no cancellation token; the
        /// counter, retry delay and max-retry check are skipped, and the task is not disposed here.
        /// </summary>
        public async Task ProcessTaskImmediatelyAsync(IFlashTaskParam task)
        {
            using var scope = _serviceProvider.CreateScope();
            var syncTaskRepository = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();
            var suiteSyncService = scope.ServiceProvider.GetRequiredService<ISuiteSynchronizationService>();
            int taskId = task.GetId();
            try
            {
                _logger.LogInfo($"Process synchronization task  {taskId} immediately");
                // Exceptions from state updates inside the dispatch overload's catch blocks reach
                // the handlers below and are only logged.
                await ProcessTask(task, syncTaskRepository, suiteSyncService);
            }
            catch (UpdatePurgeDateException e)
            {
                _logger.LogException($"Fail to update synchronization tasks {taskId}. Failed to update synchronization task purged data. No such synchronization task with id {taskId} in database", e);
            }
            catch (SynchronizationTaskChangeStateException e)
            {
                _logger.LogException($"Fail to update synchronization tasks {taskId}. Database row was not affected after save.", e);
            }
            catch (Exception e)
            {
                _logger.LogException("During processing synchronization task unhandled exception was thrown.", e);
            }
        }

        /// <summary>
        /// Example: a web failure for task id 42 gives text starting "Cannot reach Software Suite.
        /// StatusCode: NotFound - Task mark as invalid.", followed by the id, uuid, run step id and
        /// runtime type name.
        /// </summary>
        private static string ComposeOnCancelTaskMessage(bool isWebException, string errorInformation, IFlashTaskParam task) =>
            $"{(isWebException ? "Cannot reach Software Suite. " : string.Empty)}{errorInformation} - Task mark as invalid. " +
            $"(id, uuid, runStepId, taskType), {task.GetId()}, {task.GetUuid()}, {task.GetRunStepId()}, {GetTaskTypeName(task)}";
        /// <summary>
        /// Same layout as the cancel message, but it says the send will be retried after
        /// DELAY_BETWEEN_RETRY_IN_SECONDS seconds; nothing here schedules that retry.
        /// </summary>
        private static string ComposeOnRetryTaskMessage(bool isWebException, string errorInformation, IFlashTaskParam task) =>
            $"{(isWebException ? "Cannot reach Software Suite. " : string.Empty)}{errorInformation} " +
            $"- Sending of the task will be retry after {DELAY_BETWEEN_RETRY_IN_SECONDS} seconds. " +
            $"(id, uuid, runStepId, taskType), {task.GetId()}, {task.GetUuid()}, {task.GetRunStepId()}, {GetTaskTypeName(task)}";

        /// <summary>
        /// Uses the runtime class name, not the interface that matched in the dispatch switch.
        /// </summary>
        private static string GetTaskTypeName(IFlashTaskParam task) => task.GetType().Name;

        /// <summary>
        /// Guards the dispatch overload with the persisted retry counter; only RunAsync calls this
        /// overload.
        /// </summary>
        private async Task ProcessTask(IFlashTaskParam task, ISynchronizationTaskRepository syncTaskRepository, ISuiteSynchronizationService suiteSyncService, CancellationToken cancellationToken)
        {
            try
            {
                // The counter is updated before any send attempt, so an attempt that fails partway
                // still counts toward the limit.
                int counterBeforeUpdate = await syncTaskRepository.UpdateCounterAsync(task.GetId());
                // Example with a maximum of 3: a return of 1 sends at once; 2 waits 60 seconds and
                // then sends; 3 waits 60 seconds and is then cancelled by the check below.
                if (counterBeforeUpdate > 1)
                {
                    await _delayer.DelayAsync(TimeSpan.FromSeconds(DELAY_BETWEEN_RETRY_IN_SECONDS), cancellationToken);
                    // If the delay returns instead of throwing on cancellation, the task is left
                    // as it is for a later run.
                    if (cancellationToken.IsCancellationRequested)
                        return;
                }
                // The thrown exception is caught by the general handler below, which fires
                // OnCancelTask and marks the task NotFinishedInTime.
                if (counterBeforeUpdate >= _maxRetryCount)
                    throw new SynchronizationTaskRetryCountExceededException(
                        $"SynchronizationTask was cancelled because it tries to be transferred {_maxRetryCount} times." +
                        $" TaskType: {GetTaskTypeName(task)}. Task id: {task.GetId()}");
            }
            catch (TaskCanceledException ex)
            {
                // A TaskCanceledException from the delay counts as a retry: OnRetryTask runs and
                // the state is left unchanged.
                _logger.LogError(ComposeOnRetryTaskMessage(true, $"Cause: {ex.Message}", task), ex);
                ((IFlashTaskAction)task).OnRetryTask?.Invoke();
                return;
            }
            catch (Exception ex)
            {
                _logger.LogError(ComposeOnCancelTaskMessage(false, $"During processing synchronization task Unhandled exception occurs: {ex.Message}", task), ex);
                ((IFlashTaskAction)task).OnCancelTask?.Invoke();
                // If this update throws, the exception escapes to the per-task handlers in
                // RunAsync.
                await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                return;
            }
            // Reached only when the counter is under the limit and no cancellation was seen.
            await ProcessTask(task, syncTaskRepository, suiteSyncService);
        }

        /// <summary>
        /// Logs and swallows disposal errors, so one failing task parameter cannot stop the loop
        /// over the remaining tasks.
        /// </summary>
        private void DisposeSafe(IDisposable? disposable)
        {
            try
            {
                disposable?.Dispose();
            }
            catch (Exception e)
            {
                _logger.LogException($"Error during disposing, {disposable?.GetType()}", e);
            }
        }

        /// <summary>
        /// Sends the task and marks it TransferredToServer on success; on failure, each catch
        /// chooses between a retry (OnRetryTask, state unchanged) and a cancel (state
        /// NotFinishedInTime, usually with OnCancelTask).
        /// </summary>
        private async Task ProcessTask(IFlashTaskParam task, ISynchronizationTaskRepository syncTaskRepository, ISuiteSynchronizationService suiteSyncService)
        {
            try
            {
                // Writes to standard output for every task, in addition to the logger.
                Console.WriteLine($"ActivitySynchronizer :: {task.GetType().Name}, Uuid: {task.GetUuid()}, ToString: {task}");
                // Cases are tested from top to bottom, so an object implementing several of these
                // interfaces goes to the first match; reordering the cases changes the routing.
                switch (task)
                {
                    case IFlashImageToUpload uploadImageTask:
                        await suiteSyncService.RunFlashImageUploadAsync(uploadImageTask);
                        break;
                    case IFlashImageTransferStateNotification imagingTaskNotification:
                        await suiteSyncService.RunFlashImagingNotificationAsync(imagingTaskNotification);
                        break;
                    case IFlashNotification taskNotification:
                        await suiteSyncService.RunFlashNotificationAsync(taskNotification);
                        break;
                    // The register and labware cases use only the type test, and their service
                    // calls take no task data.
                    case IFlashRegisterInstrument:
                        await suiteSyncService.RunFlashRegisterInstrumentAsync();
                        break;
                    case IFlashLabwareFilesSynchronization:
                        await suiteSyncService.RunUpdateLabwareFilesAsync();
                        break;
                    case IFlashPlateLock plateLock:
                        await suiteSyncService.RunFlashPlateLockAsync(plateLock);
                        break;
                    case IFlashPlateToUpload plateToUpload:
                        await suiteSyncService.RunFlashPlateToUploadAsync(plateToUpload);
                        break;
                    case IFlashScheduledSupportPckgToUpload scheduledSupportPckgToUpload:
                        await suiteSyncService.RunFlashScheduledSupportPckgToUploadAsync(scheduledSupportPckgToUpload);
                        break;
                    // Thrown inside the try so that the NotSupportedTaskException handler below
                    // marks the task NotFinishedInTime.
                    case NotSupportedFlashTaskParam notSupportedFlashTaskParam:
                        throw new NotSupportedTaskException(notSupportedFlashTaskParam.SynchronizationActivity, notSupportedFlashTaskParam.GetId());
                }
                // A task matching no case skips the switch without a service call and still
                // reaches this line.
                await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.TransferredToServer);
            }
            catch (NotSupportedTaskException notSupportedTaskType)
            {
                // Unlike most cancel paths, this one does not invoke OnCancelTask.
                _logger.LogError(ComposeOnCancelTaskMessage(false, "Unknown type of task", task), notSupportedTaskType);
                await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                return;
            }
            catch (SuiteHttpRequestException exception)
            {
                // Handled before HttpRequestException, so the Suite's own error code is examined
                // before the generic status-code mapping.
                switch (exception.ErrorBody.Code)
                {
                    // This error code marks the task NotFinishedInTime without logging and without
                    // OnCancelTask.
                    case SuiteErrorCode.PatchDateTimeIsLaterThanNowDateTime:
                        await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                        break;
                    default:
                        _logger.LogError(ComposeOnCancelTaskMessage(true, $"StatusCode: {exception.StatusCode}", task),
                            exception);
                        ((IFlashTaskAction)task).OnCancelTask?.Invoke();
                        await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                        break;
                }
                return; // processing of this task can't be retry
            }
            catch (HttpRequestException requestException)
            {
                // A null StatusCode means no HTTP response was received, for example on a
                // connection failure, so the task is treated as retryable and its state is not
                // changed.
                if (requestException.StatusCode == null)
                {
                    _logger.LogException(ComposeOnRetryTaskMessage(true, $"Message: {requestException.Message}", task), requestException);
                    ((IFlashTaskAction)task).OnRetryTask?.Invoke();
                    return;
                }
                switch (requestException.StatusCode)
                {
                    // Proxy, authorization, timeout and server or gateway errors count as
                    // retryable: only OnRetryTask runs and the task keeps its current state.
                    case System.Net.HttpStatusCode.UseProxy:
                    case System.Net.HttpStatusCode.Unauthorized:
                    case System.Net.HttpStatusCode.Forbidden:
                    case System.Net.HttpStatusCode.ProxyAuthenticationRequired:
                    case System.Net.HttpStatusCode.RequestTimeout:
                    case System.Net.HttpStatusCode.InternalServerError:
                    case System.Net.HttpStatusCode.BadGateway:
                    case System.Net.HttpStatusCode.ServiceUnavailable:
                    case System.Net.HttpStatusCode.GatewayTimeout:
                        _logger.LogError(ComposeOnRetryTaskMessage(true, $"StatusCode: {requestException.StatusCode}", task), requestException);
                        ((IFlashTaskAction)task).OnRetryTask?.Invoke();
                        break;

                    // These request-level rejections count as permanent and cancel the task.
                    case System.Net.HttpStatusCode.BadRequest:
                    case System.Net.HttpStatusCode.NotFound:
                    case System.Net.HttpStatusCode.PreconditionFailed:
                    case System.Net.HttpStatusCode.NotImplemented:
                        _logger.LogError(ComposeOnCancelTaskMessage(true, $"StatusCode: {requestException.StatusCode}", task), requestException);
                        ((IFlashTaskAction)task).OnCancelTask?.Invoke();
                        await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                        break;

                    // The codes listed here share the default branch, so any status not listed
                    // above also cancels the task.
                    case System.Net.HttpStatusCode.Conflict:
                    case System.Net.HttpStatusCode.Gone:
                    case System.Net.HttpStatusCode.LengthRequired:
                    case System.Net.HttpStatusCode.PaymentRequired:
                    case System.Net.HttpStatusCode.MethodNotAllowed:
                    case System.Net.HttpStatusCode.NotAcceptable:
                    default:
                        _logger.LogError(ComposeOnCancelTaskMessage(true, "Unhandled exception", task), requestException);
                        ((IFlashTaskAction)task).OnCancelTask?.Invoke();
                        await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                        break;
                }
                return; // processing of this task can't be retry
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient reports timeouts as TaskCanceledException, so this counts as a retry;
                // with no return, control simply leaves the method.
                _logger.LogError(ComposeOnRetryTaskMessage(true, $"Cause: {ex.Message}", task), ex);
                ((IFlashTaskAction)task).OnRetryTask?.Invoke();
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // A missing file cannot succeed on a retry, so the task is cancelled; a null
                // ex.FileName appears as empty text in the message.
                _logger.LogError(ComposeOnCancelTaskMessage(false, $"FileNotFoundException {ex.FileName}", task), ex);
                ((IFlashTaskAction)task).OnCancelTask?.Invoke();
                await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                return; // processing of this task can't be retry
            }
            catch (Exception ex)
            {
                // Catch-all that cancels the task; if ChangeStateAsync throws here, the exception
                // goes to the caller.
                _logger.LogError(ComposeOnCancelTaskMessage(false, $"During processing synchronization task Unhandled exception occurs: {ex.Message}", task), ex);
                ((IFlashTaskAction)task).OnCancelTask?.Invoke();
                await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.NotFinishedInTime);
                return; // processing of this task can't be retry
            }
        }
    }
}
