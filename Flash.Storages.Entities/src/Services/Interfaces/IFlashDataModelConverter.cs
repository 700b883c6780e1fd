using Flash.DataModel.Database.Interface;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.Services.Interfaces;

/// <summary>
/// Turns synchronization task rows into the tasks the synchronizers and cleaners read.
/// </summary>
public interface IFlashDataModelConverter
{
    IFlashTaskParam ConvertSynchronizationTaskToIFlashTaskParam(SynchronizationTask synchronizationTask);

    IEnumerable<ISynchronizationQuery> ConvertSynchronizationTasksToISynchronizationQuery(IEnumerable<SynchronizationTask> synchronizationTasks);
}
