using Flash.DataModel.Service;

namespace Flash.Features.Business.InternalReporting.Abstractions;

/// <summary>
/// Builds the instrument's device information (modules, disk, network, errors, system settings).
/// </summary>
public interface IFlashDeviceInfoCreator
{
    FlashDeviceInfo? Create();
    HardcodedUserInfo GetHardcodedUserInfo();
}
