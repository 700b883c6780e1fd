using Flash.DataModel.Database.Enums;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Services.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Flash.Storages.Entities.Services;

/// <inheritdoc />
public class FlashPlateManagementService : IFlashPlateManagementService
{
    private readonly FlashDbContext _dbContext;

    public FlashPlateManagementService(FlashDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<IReadOnlyList<int>> CreatePlateExperimentCleanUpSynchronizationTasksAsync()
    {
        var lockTasks = await _dbContext.SynchronizationTasks
            .Where(t => t.FlashPlateId != null
                        && (t.SynchronizationActivity == SynchronizationActivityEnum.LockPlate
                            || t.SynchronizationActivity == SynchronizationActivityEnum.UnlockPlate)
                        && t.SynchronizationStatus != SynchronizationStatusEnum.TaskAborted)
            .ToListAsync();

        var stillLocked = lockTasks
            .GroupBy(t => t.FlashPlateId!.Value)
            .Where(g => g.OrderBy(t => t.Id).Last().SynchronizationActivity == SynchronizationActivityEnum.LockPlate)
            .Select(g => g.Key)
            .ToList();

        var unlocks = stillLocked.Select(plateId => new SynchronizationTask
        {
            FlashPlateId = plateId,
            SynchronizationActivity = SynchronizationActivityEnum.UnlockPlate,
            SynchronizationStatus = SynchronizationStatusEnum.Queued,
            RunStepId = -1
        }).ToList();

        await _dbContext.SynchronizationTasks.AddRangeAsync(unlocks);
        await _dbContext.SaveChangesAsync();
        return unlocks.Select(t => t.Id).ToList();
    }
}
