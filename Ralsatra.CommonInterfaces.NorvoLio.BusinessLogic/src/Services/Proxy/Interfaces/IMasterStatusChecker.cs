/*
 * Contract that asynchronously reports whether the master at a URL is healthy.
 */
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IMasterStatusChecker
    {
        Task<bool> IsMasterHealthy(string url);
    }
}
