/*
 * Declares reading the master URL setting synchronously, and setting or resetting it
 * asynchronously. Both changes take the acting user id and return a set-master-URL response.
 */
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces
{
    public interface IMasterService
    {
        MasterUrlSetting Get();

        Task<SetMasterUrlResponse> Set(MasterUrlSetting masterSetting, string userId);

        Task<SetMasterUrlResponse> Reset(string userId);
    }
}
