using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    /// <summary>
    /// Endpoints related to users 
    /// </summary>
    [RequireHttps]
    [ExcludeFromCodeCoverage]
    [OnlineModeFilter]
    public class UsersController : AuthorizeController
    {
        private readonly IUserService _userService;

        public UsersController(IUserService userService)
        {
            _userService = userService;
        }

        /// <summary>
        /// Method that will return users
        /// </summary>
        /// <param name="showAll">If true will show ALL users  </param>
        /// <param name="showDeleted">If true will show ALL users including deleted </param>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter("USERS_READ", "identity_setup")]
        public async Task<IEnumerable<UserViewModel>> GetUsers([FromQuery] bool showAll = false, [FromQuery] bool showDeleted = false)
        {
            return await _userService.GetUsers(showAll, showDeleted);
        }

        /// <summary>
        /// Method that will return the users related with the specified role group 
        /// </summary>
        /// <param name="roleGroupId">The role group id  </param> 
        [HttpGet("role-groups/{roleGroupId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter("USERS_READ", "identity_setup")]
        public async Task<IEnumerable<UserViewModel>> GetUsersByRoleGroupId(int roleGroupId)
        {
            return await _userService.GetUsersByRoleGroupId(roleGroupId);
        }

        /// <summary>
        /// Retrieves the user by id
        /// </summary>
        /// <param name="userId">The user id</param>
        [HttpGet("{userId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_READ", "identity_setup")]
        public async Task<UserViewModel> GetUser(string userId)
        {
            return await _userService.GetUser(userId);
        }

        /// <summary>
        /// Retrieves the user by name
        /// </summary>
        /// <param name="userName">The username</param>
        [HttpGet("by-name/{userName}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_READ", "identity_setup")]
        public async Task<UserViewModel> GetUserByName(string userName)
        {
            return await _userService.GetUserByName(userName);
        }

        /// <summary>
        /// Method that will return if the provided user name exist or not
        /// </summary>
        [HttpGet("exists/{userName}")]
        [ProducesResponseType(typeof(UserNameExistsViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter("USERS_READ", "identity_setup")]
        public async Task<IActionResult> UserNameExists(string userName)
        {
            if (string.IsNullOrEmpty(userName))
                return BadRequest();

            var userNameExistsViewModel = new UserNameExistsViewModel
            {
                UserNameExists = await _userService.UserNameExists(userName)
            };

            return Ok(userNameExistsViewModel);

        }

        /// <summary>
        /// Creates a new user.
        /// </summary>
        [HttpPost]
        [ProducesResponseType(typeof(UserViewModel), 201)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter("USERS_MANAGE", "identity_setup")]
        public async Task<IActionResult> CreateUser([FromBody] AddableUser addableUser)
        {
            var createdUser = await _userService.CreateUser(User.GetClientId(), User.GetCurrentUserId(), addableUser);
            var uri = Url.Action(nameof(GetUser), new { userId = createdUser.Id });
            return Created(uri, createdUser);
        }

        /// <summary>
        /// Updates the current logged user, the one that is using this endpoint.
        /// </summary>
        /// <param name="updateableOwnUser">The updateable user.</param>
        [HttpPut]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_MANAGE", null)]
        public async Task<UserViewModel> UpdateOwnUser([FromBody] UpdateableOwnUser updateableOwnUser)
        {
            return await _userService.UpdateOwnUser(User.GetClientId(), User.GetCurrentUserId(), updateableOwnUser);
        }

        /// <summary>
        /// Updates the specified user.
        /// </summary>
        /// <param name="updateableUser">The updateable user.</param>
        [HttpPut("{userId}")]
        [ProducesResponseType(typeof(UserViewModel), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_MANAGE", "identity_setup")]
        public async Task<UserViewModel> UpdateUser(string userId, [FromBody] UpdateableUser updateableUser)
        {
            return await _userService.UpdateUser(User.GetClientId(), userId, updateableUser);
        }

        /// <summary>
        /// Toggles the is active.
        /// </summary>
        /// <param name="userId">The user pk id</param>
        /// <param name="viewModel">The view model with the status</param>
        [HttpPut("{userId}/toggle-is-active")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_ACTIVATION", "identity_setup")]
        public async Task<IActionResult> ToggleIsActive(string userId, [FromBody] ActivateUserViewModel viewModel)
        {
            await _userService.ToggleIsActive(userId, User.GetCurrentUserId(), viewModel);
            return NoContent();
        }

        /// <summary>
        /// Soft deletes the user.
        /// </summary>
        /// <param name="userId">The user pk id</param>
        [HttpDelete("{userId}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_DELETE", null)]
        public async Task<IActionResult> SoftDelete(string userId)
        {
            await _userService.SoftDelete(User.GetClientId(), User.GetCurrentUserId(), userId);
            return NoContent();
        }
    }
}
