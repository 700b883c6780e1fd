/*
 * Entity-level role group store keyed by int, adding an Add overload that takes a client id and
 * membership operations that link a group to users by id and to roles by name.
 */
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces
{
    public interface IDatabaseRoleGroupRepository : IRepository<RoleGroup, int>
    {
        Task<RoleGroup> Add(RoleGroup roleGroup, int clientId);
        Task AssignUser(int roleGroupId, string userId);
        Task UnassignUser(int roleGroupId, string userId);
        Task AssignRole(int roleGroupId, string roleName);
        Task UnassignRole(int roleGroupId, string roleName);
    }
}
