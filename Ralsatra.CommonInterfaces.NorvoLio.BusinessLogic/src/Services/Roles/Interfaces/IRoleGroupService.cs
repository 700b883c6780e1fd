/*
 * Declares asynchronous role group management scoped to a client id. It lists all groups, fetches
 * one group by integer id or by name, creates and updates groups from an updateable role group,
 * and deletes a group by id.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces
{
    public interface IRoleGroupService
    {
        Task<IList<RoleGroupViewModel>> GetRoleGroups(string clientId);
        Task<RoleGroupViewModel> GetRoleGroup(string clientId, int roleGroupId);
        Task<RoleGroupViewModel> GetRoleGroupByName(string clientId, string roleGroupName);
        /// <summary>
        /// Create, update and delete also take the acting user id, and reads do not.
        /// </summary>
        Task<RoleGroupViewModel> CreateRoleGroup(string clientId, string currentUserId, UpdateableRoleGroup updateableRoleGroup);
        Task<RoleGroupViewModel> UpdateRoleGroup(string clientId, string currentUserId, int roleGroupId, UpdateableRoleGroup updateableRoleGroup);
        Task DeleteRoleGroup(string clientId, string currentUserId, int roleGroupId);
    }
}
