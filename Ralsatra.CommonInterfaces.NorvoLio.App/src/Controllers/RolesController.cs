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
    /// Controller for the Identity Server API implementation.
    /// </summary>

    [RequireHttps]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] //Controller is already covered by component tests.
    public class RolesController : AuthorizeController
    {
        private readonly IRoleService _roleService;

        /// <summary>
        /// Instantiates a new instance of <see cref="RolesController"/>. 
        /// </summary>
        /// <param name="roleService"></param>
        public RolesController(IRoleService roleService)
        {
            _roleService = roleService;
        }

        /// <summary>
        /// Handles the GET call to all existing roles.
        /// </summary>
        /// <returns>List of all existing roles.</returns>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [OnlineModeFilter]
        [PermissionValidationFilter("ROLES_READ", "identity_setup")]
        public async Task<IList<RoleViewModel>> GetAllRoles()
        {
            return await _roleService.GetAllRoles();
        }

        /// <summary>
        /// Handles the GET call to all existing roles for the specific client.
        /// </summary>
        /// <returns>List of all existing roles.</returns>
        [HttpGet("client-specific")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [OnlineModeFilter]
        [PermissionValidationFilter("ROLES_READ", "identity_setup")]
        public async Task<IList<RoleViewModel>> GetClientRoles()
        {
            return await _roleService.GetClientRoles(User.GetClientId());
        }

        /// <summary>
        /// Handle POST call to add the new role.
        /// </summary>
        /// <param name="roleData">Role add data.</param>
        /// <returns>201 with created resource</returns>
        [HttpPost]
        [ProducesResponseType(typeof(RoleViewModel), 201)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [OnlineModeFilter]
        [PermissionValidationFilter("ROLES_MANAGE", "identity_setup")]
        public async Task<IActionResult> AddRole(AddableRole roleData)
        {
            var role = await _roleService.AddRole(User.GetClientId(), User.GetCurrentUserId(), roleData);
            var resourceId = Url.Action(nameof(GetClientRoles));
            return Created(resourceId, role);
        }

        /// <summary>
        /// Handles POST call to add multiple roles.
        /// </summary>
        /// <param name="rolesData">List of roles.</param>
        /// <returns>201 new collection resource</returns>
        [HttpPost("multiple")]
        [ProducesResponseType(typeof(BulkAddRolesResult), 201)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [OnlineModeFilter]
        [PermissionValidationFilter("ROLES_MANAGE", "identity_setup")]
        public async Task<IActionResult> AddMultipleRoles(AddableRole[] rolesData)
        {
            var result = await _roleService.AddRoles(User.GetClientId(), User.GetCurrentUserId(), rolesData);
            var resourceId = Url.Action(nameof(GetClientRoles));
            return Created(resourceId, result);
        }

        /// <summary>
        /// Handles POST call to add multiple roles to the local application database.
        /// </summary>
        /// <param name="rolesData">List of roles.</param>
        /// <returns>201 new collection resource</returns>
        [HttpPost("multiple/local")]
        [ProducesResponseType(typeof(BulkAddRolesResult), 201)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [PermissionValidationFilter("ROLES_MANAGE", "identity_setup")]
        public async Task<IActionResult> AddMultipleLocalRoles(AddableRole[] rolesData)
        {
            var result = await _roleService.AddRoles(User.GetClientId(), User.GetCurrentUserId(), rolesData);
            var resourceId = Url.Action(nameof(GetClientRoles));
            return Created(resourceId, result);
        }


        /// <summary>
        /// Handles DELETE calls for roles.
        /// </summary>
        /// <param name="roleName">Name of the role to delete.</param>
        /// <returns>204</returns>
        [HttpDelete("{roleName}")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [OnlineModeFilter]
        [PermissionValidationFilter("ROLES_DELETE", "identity_setup")]
        public async Task<IActionResult> DeleteRole(string roleName)
        {
            await _roleService.DeleteRole(User.GetClientId(), User.GetCurrentUserId(), roleName);
            return (NoContent());
        }

    }
}
