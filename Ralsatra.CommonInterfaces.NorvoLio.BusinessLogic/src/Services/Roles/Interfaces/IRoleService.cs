/*
 * Declares asynchronous role operations: listing all roles or one client's roles, adding one role
 * or an array of roles to a client, and deleting a role by name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces
{
    public interface IRoleService
    {
        Task<IList<RoleViewModel>> GetAllRoles();
        Task<IList<RoleViewModel>> GetClientRoles(string clientId);
        Task<RoleViewModel> AddRole(string clientId, string currentUserId, AddableRole roleData);
        /// <summary>
        /// The bulk add returns one result object for the whole array, rather than one view model
        /// for each role.
        /// </summary>
        Task<BulkAddRolesResult> AddRoles(string clientId, string currentUserId, AddableRole[] rolesData);
        Task DeleteRole(string clientId, string currentUserId, string roleName);
    }
}
