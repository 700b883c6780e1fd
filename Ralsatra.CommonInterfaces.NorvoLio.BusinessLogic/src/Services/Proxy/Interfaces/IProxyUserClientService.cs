/*
 * Declares asynchronous upkeep of proxy users and IdentityServer4 clients. It adds a user with
 * roles and a password under a client id, adds a client, and removes outdated users and clients,
 * each removal taking its own days-to-live count.
 */
using IdentityServer4.EntityFramework.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IProxyUserClientService
    {
        Task AddUser(string clientId, UserWithRoles userWithRoles, string password);

        Task DeleteOutdatedUsers(int usersCacheDaysToLive);

        Task AddClient(Client client);

        Task DeleteOutdatedClients(int clientsCacheDaysToLive);
    }
}
