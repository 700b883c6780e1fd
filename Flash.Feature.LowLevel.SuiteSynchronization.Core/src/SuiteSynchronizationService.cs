/*
 * Runs queued synchronization work against a suite server: audit trail events, single image
 * uploads, image transfer state and plain notifications, plate lock and unlock, plate posting,
 * instrument registration, support package uploads and labware file updates. Each public Run or
 * Report method handles one task kind by calling a connector API. Image results go to the image
 * transfer manager as they happen. For each plate and run step, the image upload keeps a count of
 * images sent and cancelled, and when the count reaches the expected well count it tells the
 * repository bridge that the transfer is complete. Image upload and imaging notification failures
 * are rethrown to the caller, while audit reporting catches errors and returns false; no state is
 * kept between calls beyond the injected dependencies.
 */
using Flash.Configuration.Extensions;
using Flash.Connectors.SuiteConnector.Abstractions.Api.AuditTrail;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Notification;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Upload;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Suite;
using Flash.Feature.LowLevel.InstrumentRegistration.Abstractions;
using Flash.Feature.LowLevel.SuiteSynchronization.Abstractions;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.Entities.LegacyModel;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.MicroplateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ImageTransferResult = Flash.DataModel.Suite.ImageTransferResult;
using IFlashAuditTrailTask = Flash.DataModel.Suite.IFlashAuditTrailTask;
using IFlashImageToUpload = Flash.DataModel.Database.Interface.IFlashImageToUpload;
using IFlashNotification = Flash.DataModel.Suite.IFlashNotification;
using IFlashPlateLock = Flash.DataModel.Suite.IFlashPlateLock;
using IFlashPlateToUpload = Flash.DataModel.Suite.IFlashPlateToUpload;
using IFlashScheduledSupportPckgToUpload = Flash.DataModel.Database.Interface.IFlashScheduledSupportPckgToUpload;
using IFlashSupportPckgToUpload = Flash.DataModel.Database.Interface.IFlashSupportPckgToUpload;
using IFlashImageTransferStateNotification = Flash.DataModel.Suite.IFlashImageTransferStateNotification;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Core
{
    /// <summary>
    /// Stateless apart from its readonly dependencies, so one instance can serve successive tasks;
    /// per-task state lives only in locals and in callbacks attached to the task.
    /// </summary>
    public sealed class SuiteSynchronizationService : ISuiteSynchronizationService
    {
        private readonly IAuditTrailApi _auditTrailApi;
        private readonly ICSWLogger _logger;
        private readonly IFlashPlateRepository _flashPlateRepository;
        private readonly IImageTransferManager _imageTransferManager;
        private readonly IInstrumentRegistrationService _instrumentRegistrationService;
        private readonly ILabwareSynchronizingService _labwareSynchronizingService;
        private readonly IMicroplateReferenceRepository _microPlateRepo;
        private readonly INotificationApiService _notificationApiService;
        private readonly IPlateApiService _plateApiService;
        private readonly ISoftwareSuiteConfiguration _configSuite;
        private readonly ISynchronizationTaskRepository _synchronizationTaskRepository;
        private readonly IUploadApiService _uploadApiService;
        private readonly IRepositoryBridge _repositoryBridge;

        public SuiteSynchronizationService(ICSWLogger logger,
            IFlashPlateRepository flashPlateRepository,
            ISynchronizationTaskRepository synchronizationTaskRepository,
            IMicroplateReferenceRepository microplateReferenceRepository,
            ISoftwareSuiteConfiguration configSuite,
            IAuditTrailApi auditTrailApi,
            IInstrumentRegistrationService instrumentRegistrationService,
            IImageTransferManager imageTransferManager,
            ILabwareSynchronizingService labwareSynchronizingService,
            IPlateApiService plateApiService,
            INotificationApiService notificationApiService,
            IUploadApiService uploadApiService,
            IRepositoryBridge repositoryBridge)
        {
            _flashPlateRepository = flashPlateRepository;
            _synchronizationTaskRepository = synchronizationTaskRepository;
            _microPlateRepo = microplateReferenceRepository;
            _configSuite = configSuite;
            _logger = logger;
            _auditTrailApi = auditTrailApi;
            _imageTransferManager = imageTransferManager;
            _instrumentRegistrationService = instrumentRegistrationService;
            _labwareSynchronizingService = labwareSynchronizingService;
            _plateApiService = plateApiService;
            _notificationApiService = notificationApiService;
            _uploadApiService = uploadApiService;
            _repositoryBridge = repositoryBridge;
        }

        /// <summary>
        /// Reads the queued image tasks from the repository passed in, not from an injected one,
        /// and reports those considered stuck to the transfer manager.
        /// </summary>
        public void CheckNotTransferredSynchronizationTasks(
            IFlashTaskRepository flashTaskRepository, bool isConnectionAvailable)
        {
            var uploadCandidates = flashTaskRepository.GetAllQueuedImageFlashTasks();
            CheckNotTransferredImages(uploadCandidates, isConnectionAvailable);
        }

        /// <summary>
        /// Picks the audit API call from SynchronizationAudit; only ExperimentRun,
        /// ExperimentCanceled and ThermocyclerUsed also send PlateId. An unlisted kind returns
        /// false without calling the API, and any exception is logged and turned into false, so
        /// callers see failure only through the result.
        /// </summary>
        public async Task<bool> ReportAuditTrailTaskAsync(IFlashAuditTrailTask task)
        {
            try
            {
                return task.SynchronizationAudit switch
                {
                    SynchronizationAuditEnum.Calibration => await _auditTrailApi.ReportCalibrationAsync(
                        task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.PlateScheduleUpdate => await _auditTrailApi.ReportPlateScheduleUpdateAsync(
                        task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.ExperimentRun => await _auditTrailApi.ReportExperimentRunAsync(
                        task.EventValue, task.UserName, task.PlateId, task.CreatedDate),
                    SynchronizationAuditEnum.ExperimentCanceled => await _auditTrailApi.ReportExperimentCanceledAsync(
                        task.EventValue, task.UserName, task.PlateId, task.CreatedDate),
                    SynchronizationAuditEnum.CreatingSupportPackage =>
                        await _auditTrailApi.ReportCreatingSupportPackageAsync(
                            task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.UpdateStarted =>
                        await _auditTrailApi.ReportUpdateStartedAsync(task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.Drawer =>
                        await _auditTrailApi.ReportDrawerAsync(task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.ErrorClearing => await _auditTrailApi.ReportErrorClearingAsync(
                        task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.LogInSuccessAction => await _auditTrailApi.ReportLogInSuccessActionAsync(
                        task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.LogInUserFailedAction => await _auditTrailApi.ReportLogInFailureActionAsync(
                        task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.UserLogOffAction => await _auditTrailApi.ReportUserLogOutActionAsync(
                        task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.AutoLogOffAction => await _auditTrailApi.ReportAutoLogOutActionAsync(
                        task.EventValue, task.UserName, task.CreatedDate),
                    SynchronizationAuditEnum.ThermocyclerUsed => await _auditTrailApi.ReportThermocyclerUsedAsync(
                        task.EventValue, task.UserName, task.PlateId, task.CreatedDate),
                    SynchronizationAuditEnum.SetAutoLogOffSettings =>
                        await _auditTrailApi.ReportSetAutoLogOffSettingsAsync(
                            task.EventValue, task.UserName, task.CreatedDate),
                    _ => false
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    $"Something wrong while processing AuditTrail task {task.SynchronizationAudit}, task id: {task.GetId()}. Message: ({ex.Message})",
                    ex);
                return false;
            }
        }

        /// <summary>
        /// Uploads one image and, when its plate and run step have reached the expected total,
        /// sends the completion notification. The retry and cancel callbacks are attached to the
        /// task before anything that can throw. Example: 8 rows × 12 columns gives 96 wells with
        /// TotalWell 0; if the repository already holds 90 processed and 5 cancelled, a successful
        /// upload makes 91 + 5 = 96 and the bridge is notified with 5 cancelled.
        /// </summary>
        public async Task RunFlashImageUploadAsync(IFlashImageToUpload uploadImageTask)
        {   
            string uuid = uploadImageTask.GetUuid();
            int runStepIndex = uploadImageTask.GetRunStepId();
            string barcode = uploadImageTask.GetBarcode();
            int position = uploadImageTask.Position;
            // The task object must also implement IFlashTaskAction, or this cast throws
            // InvalidCastException before any work is done.
            var taskAction = (IFlashTaskAction)uploadImageTask;

            // The retry callback reports a failure with a retry expected, and the cancel callback
            // reports a final failure; both capture the local uuid, barcode and position.
            taskAction.OnRetryTask = () => _imageTransferManager.ReportTransfer(new ImageTransferResult(
                Common.ServiceResponse.ServiceResponseCode.Err_ImagingTaskFailedToTransferAndExpectToRetry, uuid,
                barcode, position));
            taskAction.OnCancelTask = () => _imageTransferManager.ReportTransfer(new ImageTransferResult(
                Common.ServiceResponse.ServiceResponseCode.Err_ImagingTaskFailedToTransfer, uuid, barcode, position));


            // Throws before uploading when the plate is unknown; the callbacks set above are
            // already in place for the caller to use.
            int? flashPlateId = await _flashPlateRepository.GetFlashPlateId(uuid);
            if (!flashPlateId.HasValue) throw new InvalidOperationException($"Plate {uuid} not found in DB!");

            // Both counts are read once per call; later increments change only these local copies,
            // which the callbacks and NotifyIfTransferCompletedAsync share through closure.
            int countCancelledImages = await _synchronizationTaskRepository.GetCancelledImageTransferCountAsync(flashPlateId.GetValueOrDefault(), runStepIndex);
            int countProcessedImages = await _synchronizationTaskRepository.GetProcessedImageTransferCountAsync(flashPlateId.GetValueOrDefault(), runStepIndex);

            var totalWells = GetMicroPlateWellCountFromPlateBarcode(barcode);

            // -1 is the helper's marker for a barcode with no microplate reference, so the upload
            // is never attempted.
            if(totalWells == -1)
            {
                throw new Exception("Fail to find plate definition for Barcode: " + barcode);
            }

            // A TotalWell of 0 means the task carries no count, and the well count derived from
            // the barcode is used instead.
            var expectedTotalWell = uploadImageTask.TotalWell == 0 ? totalWells : uploadImageTask.TotalWell;

            _logger.LogDebug($"Expected total well = {expectedTotalWell}, total wells from barcode = {totalWells}");

            // CreatedDate is rewritten to UTC in the configured suite time format before the task
            // is sent.
            uploadImageTask.CreatedDate = uploadImageTask.GetCreatedDateUTC(_configSuite.TimeFormat);

            bool isTransferred = false;
            // Keeps the plain cancel report so the replacement callback below can run it first and
            // then add the counting step.
            var reportCancelledTransfer = taskAction.OnCancelTask;
            taskAction.OnCancelTask = () =>
            {
                reportCancelledTransfer();
                // a transfer given up for good counts as cancelled; if it is the last one, the transfer is completed
                if (!isTransferred)
                {
                    countCancelledImages++;
                    // The callback is a synchronous delegate, so the async completion check is
                    // blocked on here until it finishes.
                    NotifyIfTransferCompletedAsync().GetAwaiter().GetResult();
                }
            };
            try
            {   
                await _uploadApiService.UploadImageAsync(uploadImageTask);
                // Set only once the upload returns without an exception; both the cancel callback
                // and the finally block read this flag.
                isTransferred = true;

                _logger.LogInfoForLogAnalyzer(
                    $"Transfer image. Barcode: {barcode}, uuid: {uuid}, image no: {position}");
                _imageTransferManager.ReportTransfer(new ImageTransferResult(
                    Common.ServiceResponse.ServiceResponseCode.Success, uuid, barcode, position));
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    $"Failed to transfer image. Barcode: {barcode}, uuid: {uuid}, image no: {position}", ex);
                isTransferred = false;
                // Rethrown so the caller can decide between retrying and cancelling; because
                // isTransferred is false, the finally block counts nothing.
                throw;
            }
            finally
            {
                // Only a successful upload is counted here; cancelled images are counted by the
                // cancel callback instead.
                if (isTransferred)
                {
                    countProcessedImages++;
                    await NotifyIfTransferCompletedAsync();
                }
            }

            async Task NotifyIfTransferCompletedAsync()
            {
                // Completion fires only when sent plus cancelled equals the expected total
                // exactly, so it is sent from whichever path brings the sum to that value.
                if ((countProcessedImages + countCancelledImages) == expectedTotalWell)
                {
                    _logger.LogInfoForLogAnalyzer($"Image transfer completed sent/unsent/all: {countProcessedImages}/{countCancelledImages}/{expectedTotalWell} - Barcode: {barcode}, Uuid: {uuid}, Step:{runStepIndex}");
                    await _repositoryBridge.NotifyImageTransferStateAsync(barcode, uuid, runStepIndex, true, countCancelledImages);
                }
            }
        }

        /// <summary>
        /// Sends the image transfer state notification. When the send fails or returns a
        /// non-success code, a start notification (IsCompleted false) is reported to the transfer
        /// manager as unsuccessful and the error is thrown. On success, the manager always gets a
        /// successful result.
        /// </summary>
        public async Task RunFlashImagingNotificationAsync(IFlashImageTransferStateNotification taskNotification)
        {
            // DateTime.Parse throws FormatException for an unparseable CreationDate, which happens
            // before any send; the value is stored back as UTC in the suite time format.
            taskNotification.CreationDate =
                DateTime.Parse(taskNotification.CreationDate).ToUniversalTime().ToString(_configSuite.TimeFormat);
            var notificationTransferResult = new NotificationTransferResult(false, taskNotification.Uuid, taskNotification.Barcode);
            Common.ServiceResponse.ServiceResponse notifyResult;
            try
            {
                notifyResult = await _notificationApiService.NotifyAsync(taskNotification);
            }
            catch (Exception)
            {
                _logger.LogError(
                    $"Fail to send notification about begin of transfer process for plate {taskNotification.Uuid} as isCompleted: {taskNotification.IsCompleted}");
                // Completion notifications are not reported to the manager on failure; only start
                // notifications are.
                if (!taskNotification.IsCompleted)
                {
                    _imageTransferManager.ReportStartingImageTransferNotification(notificationTransferResult);
                }

                throw;
            }

            if (notifyResult.Code != Common.ServiceResponse.ServiceResponseCode.Success)
            {
                _logger.LogWarn(
                    $"Suite image transfer notify returns unsuccessful response code: {notifyResult.Code}");
                if (!taskNotification.IsCompleted)
                {
                    _imageTransferManager.ReportStartingImageTransferNotification(notificationTransferResult);
                }

                // The thrown message is the description of the returned response code.
                throw new Exception(notifyResult.Code.GetDescription());
            }

            notificationTransferResult.IsSuccessful = true;
            _imageTransferManager.ReportStartingImageTransferNotification(notificationTransferResult);
        }

        /// <summary>
        /// Sends a general notification with its date converted to UTC. A non-success code is only
        /// logged and not thrown, while exceptions from the send itself propagate.
        /// </summary>
        public async Task RunFlashNotificationAsync(IFlashNotification taskNotification)
        {
            taskNotification.CreationDate = DateTime.Parse(taskNotification.CreationDate).ToUniversalTime()
                .ToString(_configSuite.TimeFormat);

            var notifyResult = await _notificationApiService.NotifyAsync(taskNotification);
            if (notifyResult.Code != Common.ServiceResponse.ServiceResponseCode.Success)
            {
                // Expects an unsuccessful response to be a ServiceResponse<string> whose payload
                // holds the error text.
                var errorResult = (Common.ServiceResponse.ServiceResponse<string>) notifyResult;
                _logger.LogWarn($" Suite plate notify returns unsuccessful response code: {errorResult.Payload}");
            }
        }
        
        /// <summary>
        /// Lock is sent straight away. Unlock is sent only when no other task for the plate remains
        /// queued; otherwise a new unlock task is queued so unlocking comes after the pending work.
        /// </summary>
        public async Task RunFlashPlateLockAsync(IFlashPlateLock plateLock)
        {
            if (plateLock.SyncActivity == SynchronizationActivityEnum.UnlockPlateToSuite)
            {
                bool isPlateReadyToUnlock =
                    !(await _synchronizationTaskRepository.AnyTasksBesideUnlockLeftInQueueAsync(plateLock.Uuid));
                if (isPlateReadyToUnlock)
                {
                    await _plateApiService.UnlockPlateAsync(plateLock.Uuid);
                }
                else
                {
                    _logger.LogWarn("Unlock plate was requested, however plate has pending synchronization tasks. Creating new synchronization task");
                    // The re-queued unlock task has RunStepId -1 and Queued status, so it is
                    // picked up again later rather than retried here.
                    await CreateSynchronizationTaskAsync(plateLock.Uuid, plateLock.SyncActivity);
                }
            }
            else if (plateLock.SyncActivity == SynchronizationActivityEnum.LockPlateToSuite)
            {
                await _plateApiService.LockPlateAsync(plateLock.Uuid);
            }
            else
            {
                _logger.LogError($"Unknown type of activity {plateLock.SyncActivity}, Plate: {plateLock.Uuid}");
            }
        }

        public async Task RunFlashPlateToUploadAsync(IFlashPlateToUpload plateToUpload)
        {
            // The plate task is wrapped in FlashPlateInfoParamHelper to build the parameters that
            // PostPlateAsync takes.
            await _plateApiService.PostPlateAsync(new FlashPlateInfoParamHelper(plateToUpload));
        }

        public async Task RunFlashRegisterInstrumentAsync()
        {
            await _instrumentRegistrationService.RegisterAsync();
        }

        /// <summary>
        /// DueDate equal to DateTime.MinValue marks a package not yet uploaded. After a successful
        /// upload, DueDate is set to local DateTime.Now, so later calls skip it. If the upload
        /// throws, DueDate stays MinValue and the package is tried again on the next call.
        /// </summary>
        public async Task RunFlashScheduledSupportPckgToUploadAsync(IFlashScheduledSupportPckgToUpload scheduledSupportPckgToUpload)
        {
            if (scheduledSupportPckgToUpload.DueDate == DateTime.MinValue)
            {
                DateTime fromDate = scheduledSupportPckgToUpload.FromDate;
                DateTime toDate = scheduledSupportPckgToUpload.ToDate;
                string path = scheduledSupportPckgToUpload.CanonicalPath;
                string filename = Path.GetFileName(path);

                // The using block disposes the upload object even if the upload throws.
                using (IFlashSupportPckgToUpload uploadSp = new FlashSupportPckgToUpload(fromDate, toDate, path, filename))
                {
                    await _uploadApiService.UploadSupportPackageAsync(uploadSp);
                }
                scheduledSupportPckgToUpload.DueDate = DateTime.Now;
            }
        }

        public async Task RunUpdateLabwareFilesAsync()
        {
            await _labwareSynchronizingService.UpdateLabwareFilesAsync();
        }

        /// <summary>
        /// Reports queued image tasks as failed with a retry expected. An empty queue instead
        /// clears the manager's transfer errors and reports nothing.
        /// </summary>
        private void CheckNotTransferredImages(IEnumerable<IFlashImageToUpload> imageToUploadTasks, bool isConnectionAvailable)
        {
            var imageToUploadTasksList = imageToUploadTasks.ToList();
            if (!imageToUploadTasksList.Any())
            {
                _imageTransferManager.ClearImageTransferErrors(false);
                return;
            }

            if (isConnectionAvailable)
            {
                // With a connection available, only tasks whose Counter is above 1 are reported;
                // without one, every queued task is reported.
                imageToUploadTasksList = imageToUploadTasksList.Where(s => s.Counter > 1).ToList();
            }

            foreach (var imageToUploadTask in imageToUploadTasksList)
            {
                var transferResult = new ImageTransferResult
                (
                    Common.ServiceResponse.ServiceResponseCode.Err_ImagingTaskFailedToTransferAndExpectToRetry,
                    imageToUploadTask.GetUuid(),
                    imageToUploadTask.GetBarcode(),
                    imageToUploadTask.Position
                );

                _imageTransferManager.ReportTransfer(transferResult);
            }
        }
        /// <summary>
        /// Builds a Queued task with RunStepId -1 and stores it through the repository. A plate id
        /// is attached only when a uuid is given, and an unknown uuid throws before anything is
        /// stored.
        /// </summary>
        private async Task<SynchronizationTask> CreateSynchronizationTaskAsync(string plateUuid, SynchronizationActivityEnum synchronizationActivity)
        {
            var synchronizationTask = new SynchronizationTask
            {
                SynchronizationActivity = synchronizationActivity,
                SynchronizationStatus = SynchronizationStatusEnum.Queued,
                RunStepId = -1
            };

            if (!string.IsNullOrEmpty(plateUuid))
            {
                int? flashPlateId = await _flashPlateRepository.GetFlashPlateId(plateUuid);
                if (!flashPlateId.HasValue) throw new InvalidOperationException($"Plate {plateUuid} not found in DB!");
                synchronizationTask.FlashPlateId = flashPlateId.GetValueOrDefault();
            }

            return await _synchronizationTaskRepository.CreateAsync(synchronizationTask);
        }
        
        /// <summary>
        /// Returns rows × columns of the first microplate reference matching the barcode, for
        /// example 8 × 12 = 96, or -1 when none matches.
        /// </summary>
        private int GetMicroPlateWellCountFromPlateBarcode(string barcode)
        {
            var PlateInfo = _microPlateRepo.GetFirstOrNull(barcode);

            if(PlateInfo == null)
            {
                return -1;
            }

            return PlateInfo.RowDefinition.Count * PlateInfo.ColDefinition.Count; //Row x Col
        }
    }
}
