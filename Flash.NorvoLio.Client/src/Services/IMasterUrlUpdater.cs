/*
 * Synchronizes the master address, reporting success as a boolean.
 */
using System.Threading.Tasks;

namespace Flash.NorvoLio.Client.Services
{
    public interface IMasterUrlUpdater
    {
        Task<bool> SynchronizeAsync();
    }
}
