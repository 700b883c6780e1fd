using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flash.Storages.Entities.Models;
using Talbetra.Flash.Driver;

namespace Flash.Entities.Repositories.Interfaces;

/// <summary>
/// Remembers which devices need a firmware update and which were updated.
/// </summary>
public interface IFirmwareUpdateInfoRepository
{
    Task AddDeviceToBeUpdated(DeviceType deviceType, string version);

    Task AddUpdatedDeviceInfo(DeviceType deviceType, string version);

    IQueryable<FirmwareUpdateInfo> GetAll();

    Task<IEnumerable<DeviceType>> GetDevicesToUpdate();

    Task SetDeviceAsUpdated(DeviceType deviceType, string version);
}
