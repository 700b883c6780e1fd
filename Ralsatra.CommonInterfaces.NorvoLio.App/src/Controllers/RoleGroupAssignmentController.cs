using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    /// <summary>
    /// Controller that handles the assignment of roles and users to role groups.
    /// </summary>
    [RequireHttps]

    [Route("api/Role-Group")]
    [Route("api/v1/Role-Group")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] //Controller is already covered by component tests.
    [OnlineModeFilter]
    public class RoleGroupAssignmentController : AuthorizeController
    {
        private readonly IRoleGroupAssignmentService _roleGroupAssignmentService;

        /// <summary>
        /// Instantiates a new instance of <see cref="RoleGroupAssignmentController"/>
        /// </summary>
        /// <param name="roleGroupAssignmentService"></param>
        public RoleGroupAssignmentController(IRoleGroupAssignmentService roleGroupAssignmentService)
        {
            _roleGroupAssignmentService = roleGroupAssignmentService;
        }

        /// <summary>
        /// Handles POST call to assign a role to a role group.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <param name="roleName">The name of the role to assign to the role group</param>
        /// <returns>204</returns>
        [HttpPost("{roleGroupId}/assign/role/{roleName}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_MANAGE", "identity_setup")]
        public async Task<IActionResult> AssignRole(int roleGroupId, string roleName)
        {
            await _roleGroupAssignmentService.AssignRole(User.GetClientId(), User.GetCurrentUserId(), roleGroupId, roleName);
            return NoContent();
        }

        /// <summary>
        /// Handles POST call to assign a multiple roles to a role group.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <param name="roleNames">The names of the roles to assign to the role group</param>
        /// <returns>204</returns>
        [HttpPost("{roleGroupId}/assign/roles")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_MANAGE", "identity_setup")]
        public async Task<IActionResult> AssignMultipleRoles(int roleGroupId, MultipleRoleNames roleNames)
        {
            await _roleGroupAssignmentService.AssignRoles(User.GetClientId(), User.GetCurrentUserId(), roleGroupId, roleNames);
            return NoContent();
        }

        /// <summary>
        /// Handles POST call to assign a user to a role group.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <param name="userId">The ID of the user to assign to a role group.</param>
        /// <returns>204</returns>
        [HttpPost("{roleGroupId}/assign/user/{userId}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_MANAGE", "identity_setup")]
        public async Task<IActionResult> AssignUser(int roleGroupId, string userId)
        {
            await _roleGroupAssignmentService.AssignUser(User.GetClientId(), User.GetCurrentUserId(), roleGroupId, userId);
            return NoContent();
        }

        /// <summary>
        /// Handles POST call to assign multiple role groups to a user.
        /// </summary>
        /// <param name="userId">The ID of the user to assign to a role group.</param>
        /// <param name="roleGroups">The unique IDs of the role groups</param>
        /// <returns>204</returns>
        [HttpPost("multiple/assign/user/{userId}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_MANAGE", "identity_setup")]
        public async Task<IActionResult> AssignMultipleRoleGroups(string userId, MultipleRoleGroups roleGroups)
        {
            await _roleGroupAssignmentService.AssignRoleGroupsToUser(User.GetClientId(), User.GetCurrentUserId(), roleGroups, userId);
            return NoContent();
        }

        /// <summary>
        /// Handles DELETE call to unassign a role from a role group.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <param name="roleName">The name of the role to unassign from the role group</param>
        /// <returns>204</returns>
        [HttpDelete("{roleGroupId}/unassign/role/{roleName}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_MANAGE", "identity_setup")]
        public async Task<IActionResult> UnassignRole(int roleGroupId, string roleName)
        {
            await _roleGroupAssignmentService.UnassignRole(User.GetClientId(), roleGroupId, roleName);
            return NoContent();
        }

        /// <summary>
        /// Handles DELETE call to unassign a user from a role group.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <param name="userId">The ID of the user to unassign to a role group.</param>
        /// <returns>204</returns>
        [HttpDelete("{roleGroupId}/unassign/user/{userId}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("USERS_MANAGE", "identity_setup")]
        public async Task<IActionResult> UnassignUser(int roleGroupId, string userId)
        {
            await _roleGroupAssignmentService.UnassignUser(User.GetClientId(), roleGroupId, userId);
            return NoContent();
        }
    }
}
