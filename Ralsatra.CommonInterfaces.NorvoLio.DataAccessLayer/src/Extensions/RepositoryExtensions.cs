/*
 * Extension methods over IRepository that guard lookups, resolve a client key and answer role
 * questions. The Check methods and GetClientId throw NotFoundException when nothing matches, while
 * the others return booleans computed by single Exists queries.
 * IsTheLastUserAssignedToRequiredRoleOrRoleGroup first skips users with no direct role or role
 * group link. It then tries the direct role test and, only if that is false, the role group test
 * across all groups.
 */
using System.Linq;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions
{
    public static class RepositoryExtensions
    {
        public static async Task CheckIfRoleExists(this IRepository repository, string roleName)
        {
            if (!await repository.Exists<Role>(x => x.Name == roleName))
            {
                throw new NotFoundException($"Role with name '{roleName}' not found");
            }
        }

        public static async Task CheckIfUserExists(this IRepository repository, string userId)
        {
            if (!await repository.Exists<User>(x => x.Id == userId))
            {
                throw new NotFoundException($"User with id '{userId}' not found");
            }
        }

        public static async Task<int> GetClientId(this IRepository repository, string clientId)
        {
            // Matches on the string ClientId and returns the integer key; GetEntity is called
            // without change tracking.
            var client = await repository.GetEntity<IdentityServer4.EntityFramework.Entities.Client>(z => z.ClientId == clientId);
            if (client == null)
            {
                throw new NotFoundException($"Client with id '{clientId}' not found");
            }

            return client.Id;
        }

        public static async Task<bool> UserHasRole(this IRepository repository, string userId, string roleName)
        {
            // Callers pass the bare name: "Admin" is looked up as "GLOBAL_Admin", held either
            // directly or through any role of any group the user belongs to.
            roleName = "GLOBAL_" + roleName;
            return await repository.Exists<User>(z => z.Id == userId && (z.UserRoles.Any(y => y.Role.Name == roleName) || z.RoleGroups.Any(y => y.RoleGroup.Roles.Any(x => x.Role.Name == roleName))));
        }

        public static async Task<bool> IsTheLastUserAssignedToRequiredRoleOrRoleGroup(this IRepository repository, string userId)
        {
            // A user with neither a direct role nor a role group link cannot be the last holder of
            // anything, so both queries returning false ends in false.
            var hasToCheck = await repository.Exists<UserRole>(u => u.UserId == userId);
            if (!hasToCheck)
            {
                hasToCheck = await repository.Exists<UserRoleGroup>(u => u.UsersId == userId);
            }

            if (!hasToCheck)
            {
                return false;
            }

            var result = await IsTheLastUserAssignedToRequiredRole(repository, userId);

            if (!result)
            {
                result = await repository.CheckIfThereIsNoOtherUsersAssignedToUserRoleGroups(userId, null);
            }

            return result;
        }

        public static async Task<bool> CheckIfThereIsNoOtherUsersAssignedToUserRoleGroups(this IRepository repository, string userId, int? roleGroupId)
        {
            // True when some group the user is in, limited to roleGroupId if given, has exactly
            // one non-deleted member and either requires an assigned user itself or contains a
            // required role that no other non-deleted user holds directly.
            return await repository.Exists<RoleGroup>(rg => (!roleGroupId.HasValue || rg.Id == roleGroupId) && rg.Users.Any(urg => urg.UsersId == userId) && rg.Users.Count(urg => !urg.User.IsDeleted) == 1 && (rg.RequireAssignedUser || rg.Roles.Any(r => r.Role.RequireAssignedUser && !r.Role.UserRoles.Any(ur => ur.UserId != userId && !ur.User.IsDeleted))));
        }

        internal static async Task<bool> IsTheLastUserAssignedToRequiredRole(this IRepository repository, string userId)
        {
            // True when the user directly holds a required role that has exactly one non-deleted
            // holder and whose groups contain no other non-deleted member.
            return await repository.Exists<UserRole>(ur => ur.UserId == userId && ur.Role.RequireAssignedUser && ur.Role.UserRoles.Count(u => !u.User.IsDeleted) == 1 && !ur.Role.RoleGroups.Any(x => x.RoleGroup.Users.Any(u => !u.User.IsDeleted && u.UsersId != userId)));
        }
    }
}
