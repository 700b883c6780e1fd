/*
 * Declares asynchronous reading and writing of four groups of settings: users cache, user lockout,
 * UDP discovery and password expiration. Each group has a getter that returns its settings object.
 */
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces
{
    public interface ISettingsService
    {
        Task<UsersCacheSettings> GetUsersCacheSettings();

        /// <summary>
        /// Each setter takes the new settings object together with a user id, and its task carries
        /// no result.
        /// </summary>
        Task SetUsersCacheSettings(UsersCacheSettings usersCacheSettings, string userId);

        Task<UsersLockoutSettings> GetUsersLockoutSettings();

        Task SetUsersLockoutSettings(UsersLockoutSettings lockoutSettings, string userId);

        Task<UdpDiscoverySettings> GetUdpDiscoverySettings();

        Task SetUdpDiscoverySettings(UdpDiscoverySettings udpDiscoverySettings, string userId);

        Task<PasswordExpirationSettings> GetPasswordExpirationSettings();

        Task SetPasswordExpirationSettings(PasswordExpirationSettings settings, string userId);
    }
}
