/*
 * Declares asynchronous changes to a client's role groups, each identified by an integer id.
 * Callers can add one role, several roles, or a user to a group, give a user several groups at
 * once, and remove a role or a user.
 */
using System.Threading.Tasks;

using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces
{
    public interface IRoleGroupAssignmentService
    {
        Task AssignRole(string clientId, string currentUserId, int roleGroupId, string roleName);
        Task AssignRoles(string clientId, string currentUserId, int roleGroupId, MultipleRoleNames roleNames);
        Task AssignUser(string clientId, string currentUserId, int roleGroupId, string assignUserId);
        Task AssignRoleGroupsToUser(string clientId, string currentUserId, MultipleRoleGroups roleGroups, string assignUserId);
        /// <summary>
        /// Unlike the assign operations, the unassign operations take no current user id.
        /// </summary>
        Task UnassignRole(string clientId, int roleGroupId, string roleName);
        Task UnassignUser(string clientId, int roleGroupId, string unassignUserId);
    }
}
