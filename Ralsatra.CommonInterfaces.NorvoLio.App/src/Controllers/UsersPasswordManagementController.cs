/*
 * Handles password changes and checks through IUserPasswordManagementService, under api/Users and
 * api/v1/Users. The class derives from BaseController rather than AuthorizeController and places
 * [Authorize] on individual actions. Changing another user's password and checking the caller's
 * own password carry it. ChangeUserPassword does not, takes nothing from User, and passes only its
 * body to the service. Successful calls return 204, and only the password check turns a false
 * answer into a 400 here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    /// <summary>
    /// Endpoints related to user password management
    /// </summary>
    [RequireHttps]
    [Route("api/Users")]
    [Route("api/v1/Users")]
    [ExcludeFromCodeCoverage]
    [OnlineModeFilter]
    public class UsersPasswordManagementController : BaseController
    {
        private readonly IUserPasswordManagementService _userPasswordManagementService;

        public UsersPasswordManagementController(IUserPasswordManagementService userPasswordManagementService)
        {
            _userPasswordManagementService = userPasswordManagementService;
        }

        /// <summary>
        /// Changes the password of the specified user.
        /// </summary>
        /// <param name="userId">The user to change the password.</param>
        /// <param name="userPassword">The password.</param>
        [Authorize]
        [HttpPost("{userId}/change-password")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_MANAGE", "identity_setup")]
        public async Task<IActionResult> ChangeOtherUserPassword(string userId, ChangeOtherUserPasswordViewModel userPassword)
        {
            // The target user comes from the route and the client id from the caller's claims. The
            // caller's own id is not passed.
            await _userPasswordManagementService.ChangeOtherUserPassword(User.GetClientId(), userId, userPassword);
            return NoContent();
        }

        /// <summary>
        /// Changes the password of the user.
        /// </summary>
        /// <param name="currentUserPassword">The password.</param>
        [HttpPost("change-password")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> ChangeUserPassword(ChangeUserPasswordViewModel currentUserPassword)
        {
            // No claim values are read, so the user to change must be identified inside the view
            // model.
            await _userPasswordManagementService.ChangeUserPassword(currentUserPassword);
            return NoContent();
        }

        /// <summary>
        /// Checks the password of the specified user.
        /// </summary>
        /// <param name="password">The password.</param>
        [Authorize]
        [HttpPost("check-password")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> CheckUserPassword([FromBody] PasswordViewModel password)
        {
            // The caller's id, not a route value, selects whose password is checked, so callers
            // can only test their own password.
            var result = await _userPasswordManagementService.CheckUserPassword(User.GetCurrentUserId(), password);
            // A wrong password returns 400 with a fixed message rather than 401, which keeps it
            // distinct from a failed login.
            if (!result)
            {
                return BadRequest(new ApiErrorResponse
                {
                    StatusCode = 400,
                    Message = "User's password is incorrect"
                });
            }

            return NoContent();
        }
    }
}
