/*
 * Contract for reading and setting the master URL and reading its status; setting is asynchronous
 * and returns a nullable boolean.
 */
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IMasterUrlStore
    {
        string GetMasterUrl();
        Task<bool?> SetMasterUrl(string url);
        MasterUrlStatus GetMasterUrlStatus();
    }
}
