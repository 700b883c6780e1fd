/*
 * Contract for adding a user with roles and a password, and for deleting outdated users.
 */
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IProxyUserService
    {
        Task AddUser(UserWithRoles userWithRoles, string password);
        Task DeleteOutdatedUsers();
    }
}
