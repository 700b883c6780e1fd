/*
 * Provides the shared state machine, fault handling, naming, device-info caching and self-test
 * skeleton for modules whose states are of type TStateType. Subclasses supply the fault and
 * post-clear states, the generic error code, device fault clearing, device info and diagnostics.
 * ModuleStateTransition objects from StateTransition call back into ChangeState and SetFault, so
 * state changes made through them raise OnStateChanged. SetFault records a code and moves to
 * StateOnFault, which IsFaulted tests, and ClearFault reverses it; StartSelfTest runs SelfTest and
 * then, for extended runs, SelfTestExtended.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Flash.Common.ServiceResponse;
using Flash.Configuration.Sequence;
using Flash.DataModel;
using Flash.DataModel.Modules;
using Flash.Driver;
using Flash.Storages.Cache.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Module.Common.Debugging;
using Flash.Module.Common.States;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.Common
{
  public abstract class ModuleBase<TStateType> : IModule<TStateType>, ISelfTestModule
  {
    protected readonly ICSWLogger _logger;
    /// <summary>
    /// Lazily filled by GetDevicesInfo and overwritten by ResetDevicesInfo; while it is null, the
    /// next GetDevicesInfo queries the subclass again.
    /// </summary>
    private IEnumerable<DeviceBasicInfo> _deviceInfos;

    protected ModuleBase(ModuleType moduleType, int id, ICSWLogger logger)
    {
      ModuleType = moduleType;
      ID = id;
      _logger = logger;
      // Starts at default(TStateType), which for an enum state type is its zero member.
      CurrentState = default;

      // Only columns and grippers carry the index in their names: a Column with id 0 gives Name
      // Column0 and FriendlyName COLUMN [1], the friendly form being one-based. Other types use
      // the bare type name, upper-cased for FriendlyName.
      bool hasId = moduleType == ModuleType.Column || moduleType == ModuleType.Gripper;
      Name = hasId ? $"{moduleType}{id}" : moduleType.ToString();
      FriendlyName = hasId ? $"{moduleType} [{id + 1}]" : moduleType.ToString();
      FriendlyName = FriendlyName.ToUpperInvariant();
    }

    /// <summary>
    /// Command that book this module.
    /// </summary>
    public ICommand BookedBy { get; set; }
    public int ID { get; }
    public ModuleType ModuleType { get; }
    public ServiceResponseCode ErrorCode { get; private set; }
    public string Name { get; set; }
    public TStateType CurrentState { get; private set; }

    private string FriendlyName { get; }
    /// <summary>
    /// A module counts as booked whenever BookedBy holds a command; setting BookedBy to null
    /// releases it.
    /// </summary>
    public bool Booked => BookedBy is not null;
    /// <summary>
    /// Gets the value indicating whether the current instance is faulted.
    /// </summary>
    public bool IsFaulted => EqualityComparer<TStateType>.Default.Equals(CurrentState, StateOnFault);

    /// <summary>
    /// Each access builds a fresh transition object, so begin and end states set in one fluent
    /// chain never carry over to the next.
    /// </summary>
    protected ModuleStateTransition<TStateType> StateTransition => new ModuleStateTransition<TStateType>(this);

    public virtual IReadOnlyList<ModuleDebugInfo> GetDebugInfos()
    {
      return new[]
      {
        new ModuleDebugInfo("Name", Name),
        new ModuleDebugInfo("FriendlyName", FriendlyName),
        new ModuleDebugInfo("ModuleType", ModuleType.ToString()),
        new ModuleDebugInfo("ID", ID.ToString()),
        new ModuleDebugInfo("IsFaulted", IsFaulted.ToString()),
        new ModuleDebugInfo("CurrentState", CurrentState.ToString()),
        new ModuleDebugInfo("ErrorCode", ErrorCode.ToString()),
        new ModuleDebugInfo("BookedBy", BookedBy?.GetType().Name ?? "not booked")
      };
    }

    /// <summary>
    /// Gets the error code used when a failure carries no specific code.
    /// </summary>
    /// <remarks>This is the default code for error thrown in StateTransition property.</remarks>
    public abstract ServiceResponseCode GenericErrorCode { get; }
    protected abstract TStateType StateAfterClearFault { get; }
    protected abstract TStateType StateOnFault { get; }
    public event EventHandler OnFaultCleared;
    public event EventHandler<ModuleStateChangedEventArgs<TStateType>> OnStateChanged;

    /// <summary>
    /// Assigns the state before raising OnStateChanged so handlers reading CurrentState see the new
    /// value; no transition check is made, and the event fires even when the state is unchanged.
    /// </summary>
    protected internal void ChangeState(TStateType newState, string reason = null, bool playSoundWhenError = true)
    {
      CurrentState = newState;
      OnStateChanged?.Invoke(this, new ModuleStateChangedEventArgs<TStateType>(this, newState, reason, playSoundWhenError));
    }

    /// <summary>
    /// Default is an empty list, which makes SelfTest skip all motor checks and go straight to the
    /// plate sensor check.
    /// </summary>
    protected virtual IList<MotorDiagnosticInfo> GetMotorDiagnostics()
    {
      return new List<MotorDiagnosticInfo>();
    }

    protected virtual void SelfTest
    (
      IProgress<InstrumentTestReport> progressReport,
      CancellationToken cancellationToken
    )
    {
      var motorDiagnosticInfos = GetMotorDiagnostics();
      // Each check is a separate pass over all motors, so the report groups lines by check rather
      // than by motor.
      if (motorDiagnosticInfos.Count > 0)
      {
        progressReport.Report(InstrumentTestReport.PreProcess("# Board TEMPERATURE check"));
        foreach (var motorInfo in motorDiagnosticInfos)
        {
          var report = InstrumentTestReport.Success(motorInfo.Identifier + ": " + motorInfo.BoardTemperatureInfo);
          progressReport.Report(report);
        }

        progressReport.Report(InstrumentTestReport.PreProcess("# EXT POWER check"));
        foreach (var motorInfo in motorDiagnosticInfos)
        {
          var report = InstrumentTestReport.Success(motorInfo.Identifier + ": " + motorInfo.ExternalPowerInfo);
          progressReport.Report(report);
        }

        progressReport.Report(InstrumentTestReport.PreProcess("#LIGHT FORK check"));
        foreach (var motorInfo in motorDiagnosticInfos)
        {
          var report = InstrumentTestReport.Success(motorInfo.Identifier + ": MotorStatus: " + motorInfo.MotorStatus);
          progressReport.Report(report);
        }

        progressReport.Report(InstrumentTestReport.PreProcess("#MOTOR ERROR check"));
        foreach (var motorInfo in motorDiagnosticInfos)
        {
          // A motor error is reported only when its error text differs from "0"; a clean motor
          // adds no line.
          if (motorInfo.MotorError != "0")
          {
            var report = InstrumentTestReport.PreProcess("#ERR: " + motorInfo.Identifier + ": MotorError: " + motorInfo.MotorError);
            progressReport.Report(report);
          }
        }
      }

      // The test of plate sensors needs to be conducted after confirming that the lifter (or lifters) functions without any issues.
      progressReport.Report(InstrumentTestReport.PreProcess("# PLATE SENSOR check"));
      SelfTestPlateSensorCheck(progressReport, cancellationToken);
    }

    protected virtual void SelfTestExtended
    (
      IProgress<InstrumentTestReport> progressReport,
      CancellationToken cancellationToken
    )
    {
    }

    protected virtual void SelfTestPlateSensorCheck
    (
      IProgress<InstrumentTestReport> progressReport,
      CancellationToken cancellationToken
    )
    {
    }

    /// <summary>
    /// Return diagnostic information of this module.
    /// </summary>
    protected abstract DiagnosticInfo GetDiagnosticInfo();

    /// <summary>
    /// Clear all faults occurred on this module.
    /// </summary>
    public void ClearFault()
    {
      // Order matters: the error code is reset and device faults are cleared before the state
      // moves to StateAfterClearFault, and OnFaultCleared is raised last. Any failure is logged
      // and rethrown, leaving the later steps undone.
      try
      {
        ErrorCode = ServiceResponseCode.NoError;
        ClearDeviceFaults();
        ChangeState(StateAfterClearFault);
        OnFaultCleared?.Invoke(this, EventArgs.Empty);
      }
      catch (Exception ex)
      {
        _logger.LogException("Clear fault operation attempt failed!.", ex);
        throw;
      }
    }

    public IEnumerable<DeviceBasicInfo> GetDevicesInfo()
    {
      if (_deviceInfos != null)
      {
        return _deviceInfos;
      }

      _deviceInfos = GetDeviceBasicInfo();
      return _deviceInfos;
    }


    public string GetDiagnostics()
    {
      return GetDiagnosticInfo().ToString();
    }

    public void ResetDevicesInfo()
    {
      // Re-queries the subclass unconditionally, replacing any cached list that GetDevicesInfo
      // would return.
      _deviceInfos = GetDeviceBasicInfo();
    }

    /// <summary>
    /// Logs, records the code, then moves to StateOnFault, which makes IsFaulted true; the error
    /// sound flag stays at its default of true.
    /// </summary>
    public void SetFault(ServiceResponseCode errorCode)
    {
      _logger.LogError($"{Name}, Error occurred, Set state to fault ({errorCode}).");
      ErrorCode = errorCode;
      ChangeState(StateOnFault);
    }

    /// <summary>
    /// Same as the one-argument overload but lets the caller suppress the error sound carried in
    /// the state-change event.
    /// </summary>
    public void SetFault(ServiceResponseCode errorCode, bool playSoundWhenError)
    {
      _logger.LogError($"{Name}, Error occurred, Set state to fault ({errorCode}).");
      ErrorCode = errorCode;
      ChangeState(StateOnFault, null, playSoundWhenError);
    }

    public void StartSelfTest(IProgress<InstrumentTestReport> progressReport, bool isExtendedTest, CancellationToken cancellationToken)
    {
      progressReport.Report(InstrumentTestReport.PreProcess("## Module " + FriendlyName + " SELF test"));
      SelfTest(progressReport, cancellationToken);

      // Faulted status is read after the basic test, so a fault raised during SelfTest is reported
      // and also blocks the extended test.
      var isFaulted = IsFaulted;
      if (isFaulted)
      {
        progressReport.Report(InstrumentTestReport.PreProcess($"#ERR: module is in FAULTED state (CODE: {ErrorCode})"));
      }

      if (isExtendedTest)
      {
        progressReport.Report(InstrumentTestReport.PreProcess("## Module " + FriendlyName + " EXTENDED SELF test"));

        if (isFaulted)
        {
          progressReport.Report(InstrumentTestReport.PreProcess("#ERR: extended test cannot be run on a faulted state"));
          progressReport.Report(InstrumentTestReport.PreProcess("#ERR: Please clear the fault and restart the instrument"));
          return;
        }

        SelfTestExtended(progressReport, cancellationToken);
      }
    }

    protected abstract void ClearDeviceFaults();

    protected abstract IEnumerable<DeviceBasicInfo> GetDeviceBasicInfo();
  }
}
