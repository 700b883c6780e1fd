/*
 * Builds support packages and delivers them either to a removable disk or to the Software Suite
 * upload API, publishing each status change on the message bus. Every public operation first calls
 * RecreateCancellationTokenSource, which creates a new token and resets
 * _mreExportOrUploadComplete, and each sets that event again in its finally block. CancelExporting
 * uses this pair to cancel the running operation and wait for it to end. All three operations run
 * through GeneratePackageInternal, which writes a logs CSV, builds the package and zips it next to
 * the executing assembly under _compressLock. Temporary zips are deleted in finally blocks.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.Services.RemovableDisk.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Upload;
using Flash.DataModel.Database.Interface;
using Flash.DataModel.EventArguments;
using Flash.Features.Business.SupportPackages.Abstractions;
using Flash.Features.Business.SupportPackages.Core.Service.Builder;
using Flash.Features.Business.SupportPackages.Core.Service.Generator;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Entities.LegacyModel;
using Flash.Utils.FileSystem;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;
using Redbus.Events;

namespace Flash.Features.Business.SupportPackages.Core.Service;

internal class SupportPackageService : ISupportPackageService
{
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;
    private readonly IRemovableDiskService _diskService;
    private readonly INorvoLioLogsManager _norvoLioLogsManager;
    private readonly IFileSystemUtility _fileSystemUtility;
    private readonly IDelayer _delayer;
    private readonly ISupportPackageBuilder _supportPackageBuilder;
    private readonly ISupportPackageGenerator _supportPackageGenerator;
    private readonly IUploadApiService _uploadApiService;
    /// <summary>
    /// Serialises package generation so two operations never build or zip at the same time.
    /// </summary>
    private readonly object _compressLock = new();
    /// <summary>
    /// A single instance reused for every status publication; UpdateSupportPackageEvent changes it
    /// before each publish.
    /// </summary>
    private readonly SupportPackageEventArgs _eventArgs;
    private readonly object _syncCancel = new();
    /// <summary>
    /// Signalled while no operation runs. RecreateCancellationTokenSource resets it and each
    /// operation's finally block sets it again. It starts signalled, so CancelExporting called
    /// before any operation returns at once.
    /// </summary>
    private readonly ManualResetEvent _mreExportOrUploadComplete = new(true);

    private CancellationTokenSource? _ctsExportOrUpload;

    public SupportPackageService(
        IRemovableDiskService diskService,
        ISupportPackageBuilder supportPackageBuilder,
        ICSWLogger logger,
        ICacheService cacheService,
        ISupportPackageGenerator supportPackageGenerator,
        IUploadApiService uploadApiService,
        INorvoLioLogsManager norvoLioLogsManager,
        IFileSystemUtility fileSystemUtility,
        IDelayer delayer)
    {
        _logger = logger;
        _diskService = diskService;
        _supportPackageBuilder = supportPackageBuilder;
        _logger = logger;
        _cacheService = cacheService;
        _supportPackageGenerator = supportPackageGenerator;
        _uploadApiService = uploadApiService;
        _norvoLioLogsManager = norvoLioLogsManager;
        _fileSystemUtility = fileSystemUtility;
        _delayer = delayer;
        _eventArgs = new SupportPackageEventArgs(SupportPackageStatus.NotStarted);
    }

    /// <inheritdoc />
    public bool CancelExporting()
    {
        CancellationTokenSource cancellationTokenSource;
        lock (_syncCancel)
        {
            cancellationTokenSource = _ctsExportOrUpload;

            // A missing source or a signalled event means nothing is running, so there is nothing
            // to cancel and the call still reports success.
            if (cancellationTokenSource == null || _mreExportOrUploadComplete.WaitOne(0))
            {
                //Ignore double cancellation
                return true;
            }

            cancellationTokenSource.Cancel();
        }

        // Waits outside the lock because the running operation takes _syncCancel in
        // GetCancellationToken; waiting while holding the lock could block both. The caller is
        // blocked until the operation's finally block signals.
        _mreExportOrUploadComplete.WaitOne();
        UpdateSupportPackageEvent(SupportPackageStatus.Cancelled);
        return true;
    }

    /// <inheritdoc />
    public async Task<ServiceResponse> ExportToRemovable(DateTime fromDate, DateTime toDate)
    {
        string? tempZipFilePath = null;
        try
        {
            // The early no-disk return below still passes through the finally block, which signals
            // completion after this reset.
            var token = RecreateCancellationTokenSource();
            _logger.LogInfo($"Start generate support package from {fromDate} to {toDate}");

            if (!_diskService.IsRemovableDiskPresent())
            {
                _logger
                    .LogError($"Cannot generate support package reason: {ServiceResponseCode.NoRemovableDiskFound}");
                return new ServiceResponse(ServiceResponseCode.NoRemovableDiskFound);
            }

            UpdateSupportPackageEvent(SupportPackageStatus.Generating);

            var generatePackageResult = GeneratePackageInternal(fromDate, toDate);

            // Kept so the finally block deletes the temporary zip whichever path the method leaves
            // by.
            tempZipFilePath = generatePackageResult.PackagePath;

            if (generatePackageResult.Canceled)
            {
                _logger.LogInfo("Support Package - export to removable canceled.");
                UpdateSupportPackageEvent(SupportPackageStatus.Cancelled);
                // A cancelled generation returns Ok, with Cancelled published as the status.
                return new ServiceResponse(ServiceResponseCode.Ok);
            }

            if (generatePackageResult.IsSuccess)
            {
                var zipFileSize = _fileSystemUtility.GetFileSize(generatePackageResult.PackagePath);
                var freeDiskSpace = _diskService.GetPrimaryRemovableFreeDiskSpace();
                // Requires free space equal to the zip size plus a margin of 500000, in whatever
                // unit both size calls return, before copying.
                if ((zipFileSize + 500000) > freeDiskSpace)
                {
                    _logger
                        .LogError(
                            $"Not enough free disk space. Support package needs a total {zipFileSize / 1000} M, additional {((zipFileSize - freeDiskSpace) / 1000)} M disk space is required.");
                    UpdateSupportPackageEvent(SupportPackageStatus.Cancelled);
                    return new ServiceResponse(ServiceResponseCode.NotEnoughDiskSpace);
                }

                var packageSettings = _cacheService.GetSupportPackageSettings();

                var supportPackageDir =
                    Path.Combine(_diskService.GetPrimaryRemovableDiskRootDirectory(), packageSettings.ZipFilePath);

                _fileSystemUtility.CreateDirectory(supportPackageDir);

                var destinationZipPath = Path.Combine(supportPackageDir, generatePackageResult.PackageName);
                // Copies with overwrite, so an earlier package of the same name on the disk is
                // replaced.
                _fileSystemUtility.Copy(generatePackageResult.PackagePath, destinationZipPath, true);

                var successfullyCopied = IsFileSuccessfullyCopied(destinationZipPath, zipFileSize);
                var numberOfTries = 0;
                // Polls once per second until the copy reaches the source size, the token is
                // cancelled, or numberOfTries exceeds TimeForPackageSavingInSeconds. With a
                // setting of 10 this allows up to 11 waits.
                while (numberOfTries <= packageSettings.TimeForPackageSavingInSeconds &&
                       successfullyCopied == false &&
                       token.IsCancellationRequested == false)
                {
                    numberOfTries++;
                    _logger.LogDebug($"Try #${numberOfTries}");
                    await _delayer.DelayAsync(TimeSpan.FromMilliseconds(1000), token);
                    successfullyCopied = IsFileSuccessfullyCopied(destinationZipPath, zipFileSize);
                }

                var canceled = token.IsCancellationRequested;
                if (successfullyCopied && !canceled)
                {
                    _diskService.SafelySyncDisk();
                    UpdateSupportPackageEvent(SupportPackageStatus.Finished);
                }
                else if (canceled)
                {
                    // A cancellation during saving publishes Cancelled but does not return here.
                    // Execution falls through to the logs check and can still return Ok.
                    _logger.LogInfo("Package canceled while saving");
                    UpdateSupportPackageEvent(SupportPackageStatus.Cancelled);
                }
                else
                {
                    // Only a copy that never reached the expected size in time returns
                    // PackageDownloadTimeout.
                    _logger.LogError("Package download was canceled due to exceeding timeout.");
                    UpdateSupportPackageEvent(SupportPackageStatus.Cancelled);
                    return new ServiceResponse<string>(ServiceResponseCode.PackageDownloadTimeout, 
                        "Package download was canceled due to exceeding timeout.");
                }
            }

            // Reached after a successful copy, after a cancelled save, and when generation failed
            // without being cancelled; in that last case no status is published. An empty logs
            // range overrides Ok even when the package was copied.
            if (generatePackageResult.LogsDirectoriesAreEmpty)
            {
                _logger.LogError("Cannot create support package. Log files from date range not found.");
                return new ServiceResponse(ServiceResponseCode.NoLogsFromDateRange);
            }

            _logger.LogInfo($"Generate support package from {fromDate} to {toDate} finished with success");
            return new ServiceResponse(ServiceResponseCode.Ok);
        }
        catch (Exception e)
        {
            // IOException messages get a prefix pointing at the package name or path. Every
            // exception is answered with PackageDownloadTimeout and its message.
            _logger.LogException(e is IOException
                ? "Check if the name of SP or destination path doesn't contain not allowed signs. Message: " +
                  e.Message
                : e.Message, e);
            UpdateSupportPackageEvent(SupportPackageStatus.Cancelled);
            return new ServiceResponse<string>(
                ServiceResponseCode.PackageDownloadTimeout,
                e.Message);
        }
        finally
        {
            // Deletes the temporary zip, if any, and signals completion so a waiting
            // CancelExporting can return.
            _fileSystemUtility.DeleteFileIgnoreErrors(tempZipFilePath);
            _mreExportOrUploadComplete.Set();
        }
    }

    /// <summary>
    /// Synchronous generation without delivery; the caller receives the result, including
    /// PackagePath, and this method does not delete the zip. It still recreates the token source so
    /// CancelExporting can cancel it.
    /// </summary>
    public SupportPackageGenerationResult GeneratePackage(DateTime since, DateTime until)
    {
        RecreateCancellationTokenSource();
        try
        {
            return GeneratePackageInternal(since, until);
        }
        finally
        {
            _mreExportOrUploadComplete.Set();
        }
    }

    public async Task<ServiceResponse> UploadToSuiteAsync(DateTime fromDate, DateTime toDate)
    {
        RecreateCancellationTokenSource();
        string? tempZipFilePath = null;

        try
        {
            UpdateSupportPackageEvent(SupportPackageStatus.Uploading);
            var generatePackageResult = GeneratePackageInternal(fromDate, toDate);
            tempZipFilePath = generatePackageResult.PackagePath;
            // Failed or cancelled generation returns Ok without uploading and without publishing a
            // status, so subscribers keep seeing Uploading.
            if (generatePackageResult.IsSuccess == false)
            {
                return new ServiceResponse(ServiceResponseCode.Ok);
            }

            ServiceResponse result;
            // The upload wrapper is disposed right after the call, before the zip is deleted.
            using (IFlashSupportPckgToUpload uploadSP =
                new FlashSupportPckgToUpload(fromDate, toDate, generatePackageResult.PackagePath,
                    generatePackageResult.PackageName))
            {
                result = await _uploadApiService.UploadSupportPackageAsync(uploadSP);
            }

            var supportPackageStatus = result.Code == ServiceResponseCode.Ok
                ? SupportPackageStatus.Finished
                : SupportPackageStatus.Cancelled;
            UpdateSupportPackageEvent(supportPackageStatus);

            _fileSystemUtility.DeleteFileIgnoreErrors(generatePackageResult.PackagePath);
            // An empty logs range is reported as NoLogsFromDateRange even when the upload itself
            // succeeded.
            return generatePackageResult.LogsDirectoriesAreEmpty
                ? new ServiceResponse(ServiceResponseCode.NoLogsFromDateRange)
                : result;
        }
        catch (TaskCanceledException e)
        {
            // HttpClient reports a request timeout as TaskCanceledException, so it is treated,
            // like HttpRequestException, as the Suite being unreachable.
            return ReportUploadSupportPackageException(e, ServiceResponseCode.SuiteIsNotAvailable);
        }
        catch (HttpRequestException e)
        {
            return ReportUploadSupportPackageException(e, ServiceResponseCode.SuiteIsNotAvailable);
        }
        catch (Exception e)
        {
            _logger.LogError(
                $"During upload package to Software Suite unexpected exception occurs {ServiceResponseCode.InternalServerError}");
            return ReportUploadSupportPackageException(e, ServiceResponseCode.InternalServerError);
        }
        finally
        {
            _fileSystemUtility.DeleteFileIgnoreErrors(tempZipFilePath);
            _mreExportOrUploadComplete.Set();
        }
    }

    /// <summary>
    /// Runs under _compressLock, so concurrent callers queue here. The logs CSV in the relative
    /// Logs directory is named with today's local date in yyyyMMdd form. It is written first and
    /// deleted in finally, so it exists only while the package is built and zipped. Exceptions are
    /// logged and rethrown to the public caller.
    /// </summary>
    private SupportPackageGenerationResult GeneratePackageInternal(DateTime since, DateTime until)
    {
        lock (_compressLock)
        {
            _logger.LogInfo($"Generating support package, since {since:yyyy-MM-dd HH:mm:ss}, until {until:yyyy-MM-dd HH:mm:ss}.");
            
            var fileDate = DateTime.Now.ToString("yyyyMMdd");
            var logDbFileName = "norvolio_log_db_" + fileDate + ".csv";
            var kfLogsDbFilePath = Path.Combine("Logs", logDbFileName); 
            try
            {
                _norvoLioLogsManager.SaveLogsToFile(since, until, kfLogsDbFilePath);

                var supportPackage = _supportPackageBuilder.BuildPackage(new SupportPackageBuildOptions(since, until));

                // The zip is written into the directory of the executing assembly and named after
                // the package; the public callers handle its deletion.
                var zipFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    supportPackage.PackageName);

                // GetCancellationToken returns the token of the source created by the calling
                // public method, or None if no source exists.
                var result = _supportPackageGenerator.Generate(supportPackage, zipFilePath, GetCancellationToken());

                if (result.Canceled)
                {
                    _logger.LogInfo("Support Package generation canceled.");
                }
                else if (result?.IsSuccess == true && result.HasSkippedFiles)
                {
                    _logger.LogWarn(
                        $"Some files couldn't be copied to Support Package: {result.SkippedFiles.Count} file(s)");
                }

                return result;
            }
            catch (Exception e)
            {
                _logger.LogError("Unable to generate support package.", e);
                throw;
            }
            finally
            {
                _fileSystemUtility.DeleteFileIgnoreErrors(kfLogsDbFilePath);
            }
        }
    }

    private CancellationToken GetCancellationToken()
    {
        lock (_syncCancel)
        {
            return _ctsExportOrUpload?.Token ?? CancellationToken.None;
        }
    }

    private static void InvokeEventNotification(SupportPackageEventArgs e)
    {
        // Publishes without awaiting, so this returns before subscribers run and a failed publish
        // is not observed here.
        RedbusMessageBus.Instance.EventBus.PublishAsync(new PayloadEvent<SupportPackageEventArgs>(e));
    }

    private bool IsFileSuccessfullyCopied(string path, long expectedSize)
    {
        var fileExists = _fileSystemUtility.FileExists(path);
        if (fileExists == false)
        {
            _logger.LogDebug("File " + path + " was not copied");
            return false;
        }

        var size = _fileSystemUtility.GetFileSize(path);
        _logger.LogDebug($"File {path} and expected size {expectedSize}: result: exists {fileExists} size: {size}");
        // Existence alone is not enough: the copy counts as complete only when its size equals the
        // source size exactly.
        return size == expectedSize;
    }

    private CancellationToken RecreateCancellationTokenSource()
    {
        lock (_syncCancel)
        {
            // Disposes the previous source and creates a fresh one for each operation, so an
            // earlier cancellation does not carry over to a new run.
            _ctsExportOrUpload?.Dispose();
            _ctsExportOrUpload = new CancellationTokenSource();
            // Resetting marks an operation as running for CancelExporting.
            _mreExportOrUploadComplete.Reset();
            return _ctsExportOrUpload.Token;
        }
    }

    private ServiceResponse ReportUploadSupportPackageException(Exception ex,
        ServiceResponseCode responseCode)
    {
        _logger.LogException(ex.Message, ex);
        // Every upload failure publishes Cancelled and returns the given code with the exception
        // message.
        UpdateSupportPackageEvent(SupportPackageStatus.Cancelled);
        return new ServiceResponse<string>(
            responseCode,
            ex.Message);
    }

    private void UpdateSupportPackageEvent(SupportPackageStatus status)
    {
        _eventArgs.SetSPStatus(status);
        InvokeEventNotification(_eventArgs);
    }
}
