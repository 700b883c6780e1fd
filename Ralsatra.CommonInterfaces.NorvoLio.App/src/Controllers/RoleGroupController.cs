using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    /// <summary>
    /// Controller that handles the Role Groups CRUD functionality.
    /// </summary>
    [RequireHttps]
    [Route("api/v1/Role-Group")]
    [Route("api/Role-Group")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] //Controller is already covered by component tests.
    [OnlineModeFilter]
    public class RoleGroupController : AuthorizeController
    {
        private readonly IRoleGroupService _roleGroupService;
        
        /// <summary>
        /// Instantiates a new instance of <see cref="RoleGroupController"/>.
        /// </summary>
        /// <param name="roleGroupService"></param>
        public RoleGroupController(IRoleGroupService roleGroupService)
        {
            _roleGroupService = roleGroupService;
        }

        /// <summary>
        /// Retrieves a list of existing Role Groups
        /// </summary>
        /// <returns>200 with list of Role Groups</returns>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter("ROLE_GROUPS_READ", "identity_setup")]
        public async Task<IList<RoleGroupViewModel>> GetRoleGroups()
        {
            return await _roleGroupService.GetRoleGroups(User.GetClientId());
        }

        /// <summary>
        /// Retrieves a specific Role Group by Id.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <returns>200 With Role Group data.</returns>
        [HttpGet("{roleGroupId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_READ", "identity_setup")]
        public async Task<RoleGroupViewModel> GetRoleGroup(int roleGroupId)
        {
            return await _roleGroupService.GetRoleGroup(User.GetClientId(), roleGroupId);
        }

        /// <summary>
        /// Retrieves a specific Role Group by name.
        /// </summary>
        /// <param name="roleGroupName">The name of the role group</param>
        /// <returns>200 With Role Group data.</returns>
        [HttpGet("by-name/{roleGroupName}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_READ", "identity_setup")]
        public async Task<RoleGroupViewModel> GetRoleGroupByName(string roleGroupName)
        {
            return await _roleGroupService.GetRoleGroupByName(User.GetClientId(), roleGroupName);
        }

        /// <summary>
        /// Creates a new Role Group.
        /// </summary>
        /// <param name="updateableRoleGroup">The Role Group data to create.</param>
        /// <returns>201 with the created Role Group data.</returns>
        [HttpPost]
        [ProducesResponseType(typeof(RoleGroupViewModel), 201)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_MANAGE", "identity_setup")]
        public async Task<IActionResult> CreateRoleGroup(UpdateableRoleGroup updateableRoleGroup)
        {
            var roleGroup = await _roleGroupService.CreateRoleGroup(User.GetClientId(), User.GetCurrentUserId(), updateableRoleGroup);
            var resourceId = Url.Action(nameof(GetRoleGroup), new { roleGroupId = roleGroup.Id });
            return Created(resourceId, roleGroup);
        }

        /// <summary>
        /// Updates an existing Role Group.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <param name="updateableRoleGroup">The Role Group data to update.</param>
        /// <returns>200 with updated Role Group data.</returns>
        [HttpPut("{roleGroupId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_MANAGE", "identity_setup")]
        public async Task<RoleGroupViewModel> UpdateRoleGroup(int roleGroupId, UpdateableRoleGroup updateableRoleGroup)
        {
            return await _roleGroupService.UpdateRoleGroup(User.GetClientId(), User.GetCurrentUserId(), roleGroupId, updateableRoleGroup);
        }

        /// <summary>
        /// Handles Deletion of an existing role group.
        /// </summary>
        /// <param name="roleGroupId">The unique ID of the role group</param>
        /// <returns>204</returns>
        [HttpDelete("{roleGroupId}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLE_GROUPS_DELETE", "identity_setup")]
        public async Task<IActionResult> DeleteRoleGroup(int roleGroupId)
        {
            await _roleGroupService.DeleteRoleGroup(User.GetClientId(), User.GetCurrentUserId(),roleGroupId);
            return NoContent();
        }
    }
}
