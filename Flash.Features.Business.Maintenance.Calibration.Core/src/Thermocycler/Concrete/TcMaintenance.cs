/*
 * Runs and watches a thermocycler maintenance job. The helper sends cartridge enable/disable and
 * restart commands with a fixed blocking pause. The task holds the target module, cartridge
 * barcode and maintenance type, and its report getter refreshes status fields from the task on
 * every read. The watchdog polls the module once a second on a timer thread: it raises the
 * report's progress and calls the callback when the module reports more, then queries status and
 * temperatures. Task and watchdog share one report object, because the getter always returns the
 * same instance.
 */
using System.Timers;
using Flash.Common.ServiceResponse;
using Flash.Configuration.Extensions;
using Flash.DataModel.Tasks;
using Flash.Module.Thermocycler;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler.Concrete;

internal static class TcMaintenanceHelper
{
    /// <summary>
    /// Pause length used by every helper method; each one blocks the calling thread for this many
    /// seconds.
    /// </summary>
    private const int WAIT_TIME_SECONDS = 5;

    internal static void EnableCartridge(ITCModule tcModule)
    {
        tcModule.EnableCalibrationCartridge();
        // The pause comes after the enable, so the caller continues five seconds after the
        // command; disable and restart pause before sending their command instead.
        Thread.Sleep(TimeSpan.FromSeconds(WAIT_TIME_SECONDS));
    }

    internal static void DisableCartridge(ITCModule tcModule)
    {
        Thread.Sleep(TimeSpan.FromSeconds(WAIT_TIME_SECONDS));
        tcModule.DisableCalibrationCartridge();
    }

    internal static void RestartThermoCycler(ITCModule tcModule)
    {
        Thread.Sleep(TimeSpan.FromSeconds(WAIT_TIME_SECONDS));
        tcModule.Restart();
    }
}

/// <summary>
/// Mutable report object. The owning task overwrites the identity, status and error fields on each
/// read, while ProgressPercentage, IsProcessing and IsFinished are left to whoever sets them.
/// </summary>
public class TcMaintenanceProgressReport
{
    public string? ModuleName { get; set; }
    public string? Barcode { get; set; }
    public ServiceResponseCode? Status { get; set; }
    public string? ErrorMessage { get; set; }
    public string? ProcessType { get; set; }
    public int ProgressPercentage { get; set; }
    public bool? IsProcessing { get; set; }
    public bool? IsFinished { get; set; }
}

public class TcMaintenanceTask : TaskBase
{
    private readonly TcMaintenanceProgressReport _progressReport;

    public TcMaintenanceTask(string targetCyclerName, string usedCartridgeBarcode,
        CyclerMaintenanceType maintenanceType)
    {
        TargetCyclerName = targetCyclerName;
        UsedCartridgeBarcode = usedCartridgeBarcode;
        MaintenanceType = maintenanceType;
        // Sets the backing field once through the private init accessor; every later read of
        // TaskProgressReport returns this same instance.
        TaskProgressReport = new TcMaintenanceProgressReport();
    }

    public string TargetCyclerName { get; }
    public string UsedCartridgeBarcode { get; }
    public CyclerMaintenanceType MaintenanceType { get; }
    public CyclerCalibrationResult? CalibrationResult { get; set; }

    public TcMaintenanceProgressReport TaskProgressReport
    {
        get
        {
            // Rebuilt on each read so a later change to ErrorCode shows up the next time the
            // report is fetched.
            _progressReport.ProcessType = MaintenanceType.ToString();
            _progressReport.Barcode = UsedCartridgeBarcode;
            _progressReport.ModuleName = TargetCyclerName;
            _progressReport.Status = ErrorCode;
            // With an error code of 7, for example, the message becomes "Error 7:" followed by the
            // code's description; Unknown yields an empty message.
            _progressReport.ErrorMessage = ErrorCode != ServiceResponseCode.Unknown
                ? $"Error {(int)ErrorCode}:{ErrorCode.GetDescription()}"
                : string.Empty;
            return _progressReport;
        }
        private init => _progressReport = value;
    }
}

internal class TcMaintenanceWatchDog : IDisposable
{
    private readonly ITCModule _tcModule;
    private readonly TcMaintenanceTask _task;
    private readonly Action _updateAction;
    /// <summary>
    /// Fires every 1000 ms on a thread-pool thread until stopped.
    /// </summary>
    private readonly System.Timers.Timer _timer = new(1000);
    /// <summary>
    /// Serializes Start, Stop, Dispose and the Elapsed handler, so only one poll runs at a time.
    /// </summary>
    private readonly object _lock = new();

    public TcMaintenanceWatchDog(ITCModule tcModule, TcMaintenanceTask task, Action updateAction)
    {
        _tcModule = tcModule;
        _task = task;
        _updateAction = updateAction;
        _timer.Elapsed += OnElapsed;
    }

    public void Start()
    {
        lock (_lock)
        {
            _timer.Start();
        }
    }

    public void Stop()
    {
        lock (_lock)
        {
            _timer.Stop();
        }
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _timer.Stop();
            _timer.Elapsed -= OnElapsed;
            _timer.Dispose();
        }
    }

    private void OnElapsed(object? sender, ElapsedEventArgs e)
    {
        lock (_lock)
        {
            // Progress only moves upward. If the stored value is 40, a reading of 35 is ignored
            // and a reading of 55 is stored and triggers the callback. Once the value reaches 100,
            // maintenance status is no longer queried.
            if (_task.TaskProgressReport.ProgressPercentage < 100)
            {
                var progress = _tcModule.GetThermoMaintenanceStatus();
                if (progress > _task.TaskProgressReport.ProgressPercentage)
                {
                    _task.TaskProgressReport.ProgressPercentage = progress;
                    _updateAction();
                }
            }

            // Stops the remaining queries once the timer is no longer enabled. Their return values
            // are not used here.
            if (!_timer.Enabled) return;
            _tcModule.GetThermoStatus();
            if (!_timer.Enabled) return;
            _tcModule.GetThermoTemperature();
            if (!_timer.Enabled) return;
            _tcModule.GetThermoCyclerTemperatures();
            if (!_timer.Enabled) return;
            _tcModule.GetThermoCyclerCartridgeTemperatures();
        }
    }
}
