/*
 * Declares assigning and unassigning an array of role names for a user within a client, on behalf
 * of the acting user. Each operation returns a bool.
 */
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces
{
    public interface IUserRoleAssignmentService
    {
        Task<bool> AssignRoles(string clientId, string currentUserId, string userId, string[] roleNames);
        Task<bool> UnassignRoles(string clientId, string currentUserId, string userId, string[] roleNames);
    }
}
