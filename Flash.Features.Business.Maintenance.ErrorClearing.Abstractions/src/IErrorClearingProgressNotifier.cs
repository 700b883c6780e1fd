using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;

/// <summary>
/// Tells the UI how error clearing goes, module by module.
/// </summary>
public interface IErrorClearingProgressNotifier
{
    void NotifyErrorClearingProgress(IModule moduleToUpdate, ErrorClearingState newState);

    void NotifyPlateStoringProgress(ErrorClearingState newState);

    void NotifyBarcodeScanningProgress(ErrorClearingState newState);

    void NotifyErrorClearingWithRestartException();

    void NotifyErrorClearingStart(IHardwareInfo hardwareInfo);
}
