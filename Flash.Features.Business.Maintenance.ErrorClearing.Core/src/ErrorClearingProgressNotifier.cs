/*
 * Holds a single error-clearing status message and pushes it over SignalR under the
 * "ErrorClearing" topic whenever a module, plate-storing or barcode-scanning state changes.
 * NotifyErrorClearingStart must run first to create that message, because progress calls made
 * before it send nothing. Restart exceptions go out on a separate "ErrorClearingException" topic
 * and don't depend on the start call.
 */
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;
using Flash.Common.Services.HardwareInfo.Abstractions;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Core;

public class ErrorClearingProgressNotifier : IErrorClearingProgressNotifier
{
    private readonly ISignalRMessageSender _signalRMessageSender;

    /// <summary>
    /// Null until NotifyErrorClearingStart runs; after that the same instance is updated in place
    /// by each progress method and resent in full.
    /// </summary>
    private ErrorClearingMessage? _errorClearingMessage;

    public ErrorClearingProgressNotifier(ISignalRMessageSender signalRMessageSender)
    {
        _signalRMessageSender = signalRMessageSender;
    }

    public void NotifyErrorClearingProgress(IModule moduleToUpdate, ErrorClearingState newState)
    {
        // A progress update that arrives before any start is dropped silently rather than
        // throwing.
        if (_errorClearingMessage != null)
        {
            _errorClearingMessage.UpdateModuleStatus(moduleToUpdate, newState);
            _signalRMessageSender.Send(new PayloadMessage<ErrorClearingMessage>("ErrorClearing", _errorClearingMessage));
        }
    }

    public void NotifyPlateStoringProgress(ErrorClearingState newState)
    {
        if (_errorClearingMessage != null)
        {
            _errorClearingMessage.UpdateStoringPlateStatus(newState);
            _signalRMessageSender.Send(new PayloadMessage<ErrorClearingMessage>("ErrorClearing", _errorClearingMessage));
        }
    }

    public void NotifyBarcodeScanningProgress(ErrorClearingState newState)
    {
        if (_errorClearingMessage != null)
        {
            _errorClearingMessage.UpdateBarcodeScanningStatus(newState);
            _signalRMessageSender.Send(new PayloadMessage<ErrorClearingMessage>("ErrorClearing", _errorClearingMessage));
        }
    }

    public void NotifyErrorClearingWithRestartException()
    {
        // This is sent whether or not a run was started, and it leaves the stored message
        // untouched.
        _signalRMessageSender.Send(new PayloadMessage<ErrorClearingExceptionMessage>("ErrorClearingException",
            new ErrorClearingExceptionMessage(true)));
    }

    public void NotifyErrorClearingStart(IHardwareInfo hardwareInfo)
    {
        // Each start replaces the previous message, so a new run discards the states recorded in
        // the earlier one.
        _errorClearingMessage = new ErrorClearingMessage(hardwareInfo);
        _signalRMessageSender.Send(new PayloadMessage<ErrorClearingMessage>("ErrorClearing", _errorClearingMessage));
    }
}
