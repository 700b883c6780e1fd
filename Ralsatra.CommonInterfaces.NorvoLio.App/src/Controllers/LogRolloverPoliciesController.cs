/*
 * Reads and saves the log rollover policy through the policy service, under the api/Logs and
 * api/v1/Logs route templates. Both actions inherit one class-level requirement: HTTPS, login, and
 * the LOGS_POLICIES_MANAGE role or the identity_setup scope.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.LogRolloverPolicies.Interface;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    [RequireHttps]
    [Route("api/Logs")]
    [Route("api/v1/Logs")]
    [ExcludeFromCodeCoverage]
    [PermissionValidationFilterAttribute(role: "LOGS_POLICIES_MANAGE", scope: "identity_setup")]
    public class LogRolloverPoliciesController : AuthorizeController
    {
        private readonly ILogRolloverPolicyService _service;

        public LogRolloverPoliciesController(ILogRolloverPolicyService service)
        {
            _service = service;
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [HttpGet("configuration")]
        public LogRolloverPolicyViewModel GetConfiguration()
        {
            // Returns the service's view model directly, and the controller itself never produces
            // the documented 404.
            return _service.Get();
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [HttpPut("configuration")]
        public async Task Configure(LogRolloverPolicyViewModel viewModel)
        {
            // The caller's id is sent with the model. It is null when the token carries no
            // name-identifier claim.
            await _service.Save(viewModel, User.GetCurrentUserId());
        }
    }
}
