/*
 * Declares adding or updating one migrated user under a client id and user name, returning a
 * migration result. The local-user flag defaults to false.
 */
using System.Threading.Tasks;

using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces
{
    public interface IUserMigrationService
    {
        Task<MigrationResult> AddOrUpdateUser(string clientId, string userName, MigrationUser migrationUser, bool isLocalUser = false);
    }
}
