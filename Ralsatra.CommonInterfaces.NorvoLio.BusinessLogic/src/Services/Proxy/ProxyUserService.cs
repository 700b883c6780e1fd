/*
 * Keeps local copies of users that come from the master. AddUser either creates a user with its
 * roles or refreshes the password and roles of an existing non-local copy. DeleteOutdatedUsers
 * removes copies whose CachedAt time is older than the configured number of days, and users marked
 * local are never overwritten by AddUser. Missing roles are created on demand before they are
 * assigned. Identity failures while updating, deleting, creating roles or assigning them are
 * logged and skipped; only a failed user creation raises a ValidationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Exceptions;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class ProxyUserService : IProxyUserService
    {
        /// <summary>
        /// Read once from options in the constructor. UsersCacheDaysToLive sets how many days a
        /// cached user is kept before deletion.
        /// </summary>
        private readonly IdentityServerConfiguration _configuration;
        private readonly ILogger<ProxyUserService> _logger;
        private readonly RoleManager<NorvoLioRole> _roleManager;
        private readonly UserManager<NorvoLioUserIdentity> _userManager;
        private readonly IUserRepository _userRepository;

        public ProxyUserService(
            IUserRepository userRepository,
            UserManager<NorvoLioUserIdentity> userManager,
            RoleManager<NorvoLioRole> roleManager,
            IOptions<IdentityServerConfiguration> optionsAccessor,
            ILogger<ProxyUserService> logger)
        {
            _userRepository = userRepository;
            _userManager = userManager;
            _roleManager = roleManager;
            _logger = logger;
            _configuration = optionsAccessor.Value;
        }

        /// <summary>
        /// Looks up the user by name through the repository. An existing local user is left
        /// completely untouched, including its roles. An existing cached user gets a freshly hashed
        /// password even if it has not changed. If that update fails, the error is only logged and
        /// roles are still assigned.
        /// </summary>
        public async Task AddUser(UserWithRoles userWithRoles, string password)
        {
            var userName = userWithRoles.User.UserName;

            var existingUser = await _userRepository.GetUserByUserName(userName);

            if (existingUser != null)
            {
                _logger.LogInformation($"User '{userName}' already exists");
                if (existingUser.IsLocal)
                {
                    _logger.LogWarning(
                        "User has been added as a local user so the password cannot be overwritten by a password used by the Master Identity");

                    return;
                }

                // The hash is written straight onto the entity and persisted by UpdateAsync, so
                // the user's current password is not needed.
                existingUser.PasswordHash = _userManager.PasswordHasher.HashPassword(existingUser, password);
                var updateResult = await _userManager.UpdateAsync(existingUser);
                if (!updateResult.Succeeded)
                {
                    var updateError = GetErrorsMessage(updateResult);
                    _logger.LogError($"Failed to update password of a cached user because of error(s): {updateError}");
                }

                // Passing true makes AssignRoles check existing membership, so roles the user
                // already has are not added a second time.
                await AssignRoles(existingUser, userWithRoles.Roles, true);

                return;
            }

            var result = await _userManager.CreateAsync(userWithRoles.User, password);

            // The identity errors are attached to the exception only when there are any; otherwise
            // null is passed.
            if (!result.Succeeded)
                throw new ValidationException(
                    $"Failed to create a user '{userName}'", result.Errors.Any() ? result.Errors.ToArray() : null);

            _logger.LogInformation($"Successfully created user '{userName}'");

            // A newly created user cannot have roles yet, so the membership check is switched off.
            await AssignRoles(userWithRoles.User, userWithRoles.Roles, false);
        }

        public async Task DeleteOutdatedUsers()
        {
            // Example: with UsersCacheDaysToLive 30, a user cached exactly 30 days before now is
            // deleted, because the comparison is inclusive. A user cached one minute later is
            // kept.
            var now = DateTimeOffset.UtcNow;
            var threshold = now.AddDays(_configuration.UsersCacheDaysToLive * -1);
            // The null filter runs in the database query. The time comparison runs in memory on
            // the loaded list.
            var users = await _userManager.Users.Where(u => u.CachedAt != null).ToListAsync();

            users = users.Where(u => u.CachedAt! <= threshold).ToList();

            // Each deletion is attempted independently, so one failure does not stop the loop from
            // processing the rest.
            foreach (var userIdentity in users)
            {
                var result = await _userManager.DeleteAsync(userIdentity);

                if (result.Succeeded)
                {
                    _logger.LogInformation(
                        $"Deleted user '{userIdentity.UserName}' cached at '{userIdentity.CachedAt}'");
                }
                else
                {
                    var error = GetErrorsMessage(result);
                    _logger.LogError($"Failed to delete cached user because of error(s): {error}");
                }
            }
        }

        /// <summary>
        /// Each role is looked up by name and created when missing, with its normalized name set to
        /// the upper-invariant form. If creating the role fails, that role is skipped for this user
        /// and the loop moves on to the next one.
        /// </summary>
        private async Task AssignRoles(
            NorvoLioUserIdentity user, IList<string> roles, bool checkUserRoles)
        {
            foreach (var role in roles)
            {
                var roleEntity = await _roleManager.FindByNameAsync(role);
                if (roleEntity == null)
                {
                    var roleResult = await _roleManager.CreateAsync(new NorvoLioRole
                    {
                        Name = role,
                        NormalizedName = role.ToUpperInvariant()
                    });

                    if (!roleResult.Succeeded)
                    {
                        // Builds the same "Code: Description" list that GetErrorsMessage produces,
                        // since a role result is an IdentityResult as well.
                        var error = roleResult.Errors.Select(e => e.Code + ": " + e.Description).Aggregate((a, b) => a + ", " + b);

                        _logger.LogError($"Failed to create role '{role}' with errors: {error}");
                        continue;
                    }
                }

                // Because of short-circuit evaluation, the membership query is not made at all
                // when checkUserRoles is false, and the role is always added.
                var addToRole = !checkUserRoles || !await _userManager.IsInRoleAsync(user, role);

                if (addToRole)
                {
                    var result = await _userManager.AddToRoleAsync(user, role);

                    if (!result.Succeeded)
                    {
                        var error = GetErrorsMessage(result);
                        _logger.LogError(
                            $"Failed to assign role '{role}' to user '{user.UserName}' with errors: {error}");
                    }
                    else
                    {
                        _logger.LogInformation($"Successfully assigned role '{role}' to user '{user.UserName}'");
                    }
                }
            }
        }

        /// <summary>
        /// Joins the errors as "Code: Description" entries separated by ", ". Example: two errors
        /// become "A: first, B: second". It is called only with results whose Succeeded flag is
        /// false.
        /// </summary>
        private static string GetErrorsMessage(IdentityResult identityResult) =>
            identityResult.Errors.Select(e => e.Code + ": " + e.Description).Aggregate((a, b) => a + ", " + b);
    }
}
