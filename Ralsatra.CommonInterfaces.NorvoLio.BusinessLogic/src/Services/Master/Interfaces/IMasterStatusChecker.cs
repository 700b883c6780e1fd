/*
 * Declares one asynchronous check of whether the given URL is healthy.
 */
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces
{
    public interface IMasterStatusChecker
    {
        Task<bool> IsHealthy(string url);
    }
}
