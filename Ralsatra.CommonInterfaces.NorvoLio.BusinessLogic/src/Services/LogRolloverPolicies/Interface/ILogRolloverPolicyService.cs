/*
 * Declares how the log rollover policy is read and saved as a view model. Reading is synchronous,
 * while saving is asynchronous and takes a user id.
 */
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.LogRolloverPolicies.Interface
{
    public interface ILogRolloverPolicyService
    {
        LogRolloverPolicyViewModel Get();

        Task Save(LogRolloverPolicyViewModel viewModel, string userId);
    }
}
