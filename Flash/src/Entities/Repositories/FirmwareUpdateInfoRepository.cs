/*
 * Keeps a table of per-device firmware update records in the EF Core context. Devices are flagged
 * as needing an update, read back as a pending list, and later marked done. Each write method
 * saves immediately. SetDeviceAsUpdated also collapses duplicate rows for a device, which
 * AddUpdatedDeviceInfo can create because it inserts without checking for an existing row.
 */
using Flash.Entities.Repositories.Interfaces;
using Flash.Storages.Entities;
using Flash.Storages.Entities.Models;
using Microsoft.EntityFrameworkCore;
using Talbetra.Flash.Driver;

namespace Flash.Entities.Repositories;

internal class FirmwareUpdateInfoRepository : IFirmwareUpdateInfoRepository
{
    private readonly FlashDbContext _dbContext;

    public FirmwareUpdateInfoRepository(FlashDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task AddDeviceToBeUpdated(DeviceType deviceType, string version)
    {
        // When rows for the device already exist, the first one is flagged again in place and
        // nothing is inserted.
        var updateButAlreadyExist = await SetDeviceToBeUpdatedIfExist(deviceType, version);

        if (updateButAlreadyExist)
        {
            return;
        }

        var newRecord = new FirmwareUpdateInfo
        {
            DeviceType = deviceType,
            FirmwareUpdateRequired = true,
            FirmwareUpdateSuccessful = null,
            FirmwareVersion = version
        };

        await _dbContext.FirmwareUpdateInfo.AddAsync(newRecord);
        await _dbContext.SaveChangesAsync();
    }

    public async Task AddUpdatedDeviceInfo(DeviceType deviceType, string version)
    {
        var newRecord = new FirmwareUpdateInfo
        {
            DeviceType = deviceType,
            FirmwareVersion = version,
            FirmwareUpdateSuccessful = true,
            FirmwareUpdateRequired = false
        };
        
        await _dbContext.FirmwareUpdateInfo.AddAsync(newRecord);
        await _dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Returns the set itself, so any filtering runs in the database when the caller enumerates it.
    /// </summary>
    public IQueryable<FirmwareUpdateInfo> GetAll()
    {
        return _dbContext.FirmwareUpdateInfo;
    }

    /// <summary>
    /// A device appears once for each flagged row, so duplicate rows produce duplicate entries.
    /// </summary>
    public async Task<IEnumerable<DeviceType>> GetDevicesToUpdate()
    {
        return await _dbContext.FirmwareUpdateInfo
            .Where(updateInfo => updateInfo.FirmwareUpdateRequired)
            .Select(updateInfo => updateInfo.DeviceType)
            .ToListAsync();
    }

    public async Task SetDeviceAsUpdated(DeviceType deviceType, string version)
    {
        var recordsToBeUpdated = _dbContext.FirmwareUpdateInfo
            .Where(updateInfo => updateInfo.DeviceType == deviceType);
        var recordToBeUpdated = recordsToBeUpdated.FirstOrDefault();

        if (recordToBeUpdated != null)
        {
            recordToBeUpdated.FirmwareUpdateSuccessful = true;
            recordToBeUpdated.FirmwareUpdateRequired = false;
            recordToBeUpdated.FirmwareVersion = version;
        }

        // The query runs again here. EF Core change tracking returns the same instance that
        // FirstOrDefault returned, so Remove drops the kept row by reference and only the extra
        // rows are deleted. When there are no rows, Remove(null) finds nothing and the list is
        // empty.
        var recordsToRemove = recordsToBeUpdated.ToList();
        recordsToRemove.Remove(recordToBeUpdated);

        _dbContext.RemoveRange(recordsToRemove);
        // The field updates and the deletions are written in a single save.
        await _dbContext.SaveChangesAsync();
    }

    private async Task<bool> SetDeviceToBeUpdatedIfExist(DeviceType deviceType, string version)
    {

        var firmwareUpdateInfo = await _dbContext.FirmwareUpdateInfo
            .FirstOrDefaultAsync(x => x.DeviceType == deviceType);

        if (firmwareUpdateInfo is null)
        {
            return false;
        }

        firmwareUpdateInfo.FirmwareUpdateRequired = true;
        firmwareUpdateInfo.FirmwareUpdateSuccessful = null;
        firmwareUpdateInfo.FirmwareVersion = version;

        await _dbContext.SaveChangesAsync();

        return true;
    }
}
