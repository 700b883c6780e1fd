/*
 * Assigns and removes a user's roles by role name through the repository. Each public method calls
 * CheckIfUserExists, then loads the named roles and the user's current UserRole links once. It
 * walks the requested names, records a failure for each name that cannot be processed and keeps
 * going, and writes only the names that pass. Collected failures are thrown after the loop, so one
 * call can both change some roles and throw. Removal also loads role holders and the user's role
 * groups so that it can refuse to drop the last holder of a role.
 */
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users
{
    /// <summary>
    /// Class provides methods for assigning and unassigning user roles.
    /// </summary>
    public class UserRoleAssignmentService : IUserRoleAssignmentService
    {
        private readonly IRepository _repository;
        private readonly ILogger<UserRoleAssignmentService> _logger;

        /// <summary>
        /// Class provides methods for assinging and unassigning user roles.
        /// </summary>
        /// <param name="repository">Repository to manage entities.</param>
        /// <param name="logger">Logger service.</param>
        public UserRoleAssignmentService(IRepository repository, ILogger<UserRoleAssignmentService> logger)
        {
            _repository = repository;
            _logger = logger;
        }

        /// <summary>
        /// Assigns roles to user.
        /// </summary>
        /// <param name="clientId">For this client.</param>
        /// <param name="currentUserId">User who trigged operation.</param>
        /// <param name="userId">User to which roles will be asigned.</param>
        /// <param name="roleNames">Roles to be assigned.</param>
        public async Task<bool> AssignRoles(string clientId, string currentUserId, string userId, string[] roleNames)
        {
            _logger.LogInformation($"Assigning roles '{string.Join(',', roleNames)}' to user with id '{userId}' for client with id '{clientId}'");

            // Failures are gathered per name, so one bad name does not stop the remaining names
            // from being processed.
            var exceptions = new List<Exception>();

            await _repository.CheckIfUserExists(userId);
            // Assigning only needs role ids, so no navigation data is loaded. Names with no
            // matching role are simply absent from the result.
            var roles = await GetRoles(roleNames, false);
            var userRoles = await GetUserRoles(userId);

            foreach (var roleName in roleNames)
            {
                var role = roles.FirstOrDefault(z => z.Name == roleName);

                if (role == null)
                {
                    exceptions.Add(new NotFoundException($"Role '{roleName}' not found"));
                    continue;
                }

                // userRoles is the set of links loaded before the loop, so this test sees only
                // assignments that existed when the call began.
                if (userRoles.Any(x => x.RoleId == role.Id))
                {
                    exceptions.Add(new ValidationException($"User with id '{userId}' is already assigned to role '{roleName}'"));
                    continue;
                }


                // Add is awaited inside the loop, so names processed earlier have already been
                // passed to the repository when a later name fails.
                await _repository.Add(new UserRole
                {
                    UserId = userId,
                    RoleId = role.Id
                }, currentUserId, clientId);
            }

            // For example, with roleNames {a, b, c}, a unknown and b already assigned, two
            // failures are thrown together here, while c has still been added.
            if (exceptions.Count > 1)
                throw new AggregateException(exceptions);

            // A single failure is rethrown as it is, so the caller sees its specific exception
            // type rather than a wrapper.
            if (exceptions.Count == 1)
                throw exceptions.First();

            return true;
        }

        /// <summary>
        /// Unassigns roles from user.
        /// </summary>
        /// <param name="clientId">For this client.</param>
        /// <param name="currentUserId">User who trigged operation.</param>
        /// <param name="userId">User to which roles will be asigned.</param>
        /// <param name="roleNames">Roles to be unassigned.</param>
        public async Task<bool> UnassignRoles(string clientId, string currentUserId, string userId, string[] roleNames)
        {
            _logger.LogInformation($"Unassigning roles '{string.Join(',', roleNames)}' to user with id '{userId}' for client with id '{clientId}' by user with id '{currentUserId}'");

            var exceptions = new List<Exception>();

            await _repository.CheckIfUserExists(userId);
            // UserRoles with their User, and RoleGroups, are included because the last-holder
            // check below reads them.
            var roles = await GetRoles(roleNames, true);
            var userRoles = await GetUserRoles(userId);
            // Gets the groups that contain this user, with each group's Roles and Users included
            // for the membership counts below.
            var userRoleGroups = await GetRoleGroups(userId);

            foreach (var roleName in roleNames)
            {
                var role = roles.FirstOrDefault(x => x.Name == roleName);

                if (role == null)
                {
                    exceptions.Add(new NotFoundException($"Role '{roleName}' not found"));
                    continue;
                }

                var userRole = userRoles.FirstOrDefault(x => x.RoleId == role.Id);

                if (userRole == null)
                {
                    exceptions.Add(new ValidationException($"User with id '{userId}' is not assigned to role '{roleName}'"));
                    continue;
                }

                if (role.RequireAssignedUser)
                {
                    // The role is kept when exactly one non-deleted user holds it and no role
                    // group carries it. With two non-deleted holders the count is 2 and removal
                    // proceeds.
                    if (role.UserRoles.Where(u => !u.User.IsDeleted).Count() == 1 && role.RoleGroups.Count == 0)
                    {
                        exceptions.Add(new PermissionDeniedException($"There is only one user with required role for client {clientId}"));
                        continue;
                    }
                }

                if (userRoleGroups != null)
                {
                    // Each of the user's groups that carries this role is checked. If the user is
                    // the only member of such a group, removal is refused whether or not
                    // RequireAssignedUser is set.
                    var roleGroup = userRoleGroups.Where(x => x.Roles.Any(r => r.RolesId == role.Id));
                    var containsUniqueRole = false;

                    foreach (var singleRoleGroup in roleGroup)
                    {
                        if (singleRoleGroup.Users.Count == 1)
                        {
                            exceptions.Add(new PermissionDeniedException($"There is only one user in role group with required role for client {clientId}"));
                            containsUniqueRole = true;
                            // Leaving at the first such group records only one failure for this
                            // name. The flag then skips the Remove through continue.
                            break;
                        }
                    }

                    if (containsUniqueRole)
                        continue;
                }

                // Removes the link row that was found in the snapshot loaded before the loop.
                await _repository.Remove(userRole);
            }

            if (exceptions.Count > 1)
                throw new AggregateException(exceptions);

            if (exceptions.Count == 1)
                throw exceptions.First();

            return true;
        }

        /// <summary>
        /// Gets the roles assigned to user.
        /// </summary>
        /// <param name="userId">Id of user.</param>
        private async Task<IList<UserRole>> GetUserRoles(string userId)
        {
            // Passing null means no related data is included.
            return await _repository.GetEntities<UserRole>(
                x => x.UserId == userId,
                null);
        }

        private async Task<IList<RoleGroup>> GetRoleGroups(string userId)
        {
            return await _repository.GetEntities<RoleGroup>(
                x => x.Users.Any(u => u.UsersId == userId),
                x => x.Include(rg => rg.Roles)
                        .Include(rg => rg.Users));
        }

        /// <summary>
        /// The flag decides whether role holders and role groups are loaded with each role. Roles
        /// whose names are not in roleNames are filtered out in the query.
        /// </summary>
        private async Task<IList<Role>> GetRoles(string[] roleNames, bool getWithUserRolesAndRoleGroups)
        {
            if (getWithUserRolesAndRoleGroups)
            {
                return await _repository.GetEntities<Role>(
                    x => roleNames.Contains(x.Name),
                    x => x.Include(r => r.UserRoles)
                            .ThenInclude(ur => ur.User)
                            .Include(r => r.RoleGroups));
            }
            else
            {
                return await _repository.GetEntities<Role>(
                    x => roleNames.Contains(x.Name),
                    null);
            }
        }
    }
}
