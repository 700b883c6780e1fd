/*
 * Model-level user store over NorvoLioUserIdentity entities keyed by string, reporting the outcome
 * of writes as ASP.NET Core Identity results; it has no generic write members, only these
 * user-specific ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces
{
    public interface IUserRepository : IReadonlyModelRepository<User, NorvoLioUserIdentity, string>
    {
        Task<(IdentityResult, User)> Add(User user);
        Task<(IdentityResult, User)> Update(User user);
        Task<IdentityResult> Remove(string userId);
        Task<IEnumerable<Role>> GetUserRoles(string userId);
        Task SetPasswordHash(string userId, string passwordHash);
        /// <summary>
        /// Takes the acting user's id and the target's id but no current password, unlike
        /// ChangeUserPassword.
        /// </summary>
        Task<IdentityResult> ChangeOtherUserPassword(string userId, string userIdToChange, string newPassword);
        Task<IdentityResult> ChangeUserPassword(string userId, string currentPassword, string newPassword);
        Task<IdentityResult> AssignRole(string userId, string roleName);
        Task<IdentityResult> UnassignRole(string userId, string roleName);
        /// <summary>
        /// Returns the entity rather than the User model.
        /// </summary>
        Task<NorvoLioUserIdentity> GetUserByUserName(string userName);
    }
}
