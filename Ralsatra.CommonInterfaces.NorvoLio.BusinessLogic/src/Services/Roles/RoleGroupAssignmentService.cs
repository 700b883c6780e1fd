/*
 * Links roles and users to one client's role groups and removes those links, all through a shared
 * repository. Each single-item method runs its checks in a fixed order: first that the role group
 * belongs to the given client, then that the role or user exists, then whether the link is already
 * present. Only after these checks does it add or remove a RoleRoleGroup or UserRoleGroup row. The
 * two bulk methods call the single-item methods once per item and gather validation and not-found
 * failures instead of stopping at the first one.
 */
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles
{
    public class RoleGroupAssignmentService : IRoleGroupAssignmentService
    {
        private readonly IRepository _repository;
        private readonly ILogger<RoleGroupAssignmentService> _logger;

        public RoleGroupAssignmentService(IRepository repository, ILogger<RoleGroupAssignmentService> logger)
        {
            _repository = repository;
            _logger = logger;
        }

        public async Task AssignRole(string clientId, string currentUserId, int roleGroupId, string roleName)
        {
            _logger.LogInformation($"Assigning role to '{roleName}' role group '{roleGroupId}' for client with id '{clientId}'");

            // The group check runs first, so when both the group and the role are unknown the
            // caller gets the group's NotFoundException.
            await CheckIfRoleGroupExists(roleGroupId, clientId);

            await _repository.CheckIfRoleExists(roleName);

            // HasRole matches on the client as well as the group id, so an existing link is only
            // found through the group's own client.
            if (await HasRole(roleGroupId, clientId, roleName))
            {
                throw new ValidationException($"Role '{roleName}' is already assigned to '{roleGroupId}'");
            }

            // The role is looked up by name, and its Id becomes RolesId of the new link row.
            var roleEntity = await _repository.GetEntity<Role>(z => z.Name == roleName, false);

            // The link row carries only the two keys; currentUserId and clientId are handed to the
            // repository's Add alongside it.
            await _repository.Add(new RoleRoleGroup
            {
                RolesId = roleEntity.Id,
                RoleGroupsId = roleGroupId
            }, currentUserId, clientId);

            _logger.LogInformation($"Role '{roleName}' has been added to role group with id '{roleGroupId}'");
        }

        [ExcludeFromCodeCoverage]
        public async Task AssignRoles(string clientId, string currentUserId, int roleGroupId, MultipleRoleNames roleNames)
        {
            _logger.LogInformation($"Assigning multiple roles to role group '{roleGroupId}' for client with id '{clientId}'");

            // Only ValidationException and NotFoundException are collected. Any other exception
            // leaves the loop at once and skips the remaining names. A collected failure does not
            // stop later names from being tried, and assignments made before a failure are not
            // undone here.
            var exceptions = new List<Exception>();
            foreach (var roleName in roleNames.RoleNames)
            {
                try
                {
                    await AssignRole(clientId, currentUserId, roleGroupId, roleName);
                }
                catch (ValidationException ex)
                {
                    exceptions.Add(ex);
                }
                catch (NotFoundException ex)
                {
                    exceptions.Add(ex);
                }
            }

            _logger.LogInformation($"Assigning multiple roles to role group '{roleGroupId}' has been finished");

            // With no failures the method returns normally, one failure is rethrown as it is, and
            // two or more are wrapped together. Example: for names A, B and C where A and B are
            // already assigned, C is added and then an AggregateException holding two
            // ValidationExceptions is thrown. An empty list never enters the loop and throws
            // nothing.
            switch (exceptions.Count)
            {
                case > 1:
                    throw new AggregateException(exceptions);
                case 1:
                    throw exceptions.First();
            }
        }

        public async Task UnassignRole(string clientId, int roleGroupId, string roleName)
        {
            _logger.LogInformation($"Unassigning role to '{roleName}' role group '{roleGroupId}' for client with id '{clientId}'");

            await CheckIfRoleGroupExists(roleGroupId, clientId);

            await _repository.CheckIfRoleExists(roleName);

            // This is the reverse of AssignRole: a missing link is reported as a validation error,
            // not as not-found.
            if (!await HasRole(roleGroupId, clientId, roleName))
            {
                throw new ValidationException($"Role '{roleName}' is not assigned to '{roleGroupId}'");
            }

            // The link is found by group id and role name with no client condition, because the
            // group was already tied to clientId above.
            var roleRoleGroupEntity =
                await _repository.GetEntity<RoleRoleGroup>(z => z.RoleGroupsId.Equals(roleGroupId) && z.Role.Name == roleName, false);

            await _repository.Remove(roleRoleGroupEntity);

            _logger.LogInformation($"Role '{roleName}' has been removed from role group with id '{roleGroupId}'");
        }

        [ExcludeFromCodeCoverage]
        public async Task AssignRoleGroupsToUser(string clientId, string currentUserId,
            MultipleRoleGroups roleGroups, string assignUserId)
        {
            _logger.LogInformation($"Assigning user '{assignUserId}' to multiple role groups for client with id '{clientId}'");

            var exceptions = new List<Exception>();
            // Same gathering rule as AssignRoles, applied per group id. Each id is checked against
            // clientId on its own, so an id belonging to another client yields a NotFoundException
            // while the other groups are still assigned.
            foreach (var roleGroupId in roleGroups.RoleGroupsIds)
            {
                try
                {
                    await AssignUser(clientId, currentUserId, roleGroupId, assignUserId);
                }
                catch (ValidationException ex)
                {
                    exceptions.Add(ex);
                }
                catch (NotFoundException ex)
                {
                    exceptions.Add(ex);
                }
            }

            _logger.LogInformation($"Assigning user with id '{assignUserId}' to multiple role groups has been finished");

            switch (exceptions.Count)
            {
                case > 1:
                    throw new AggregateException(exceptions);
                case 1:
                    throw exceptions.First();
            }
        }

        public async Task AssignUser(string clientId, string currentUserId, int roleGroupId, string assignUserId)
        {
            _logger.LogInformation($"Assigning user '{assignUserId}' to role group '{roleGroupId}' for client with id '{clientId}'");

            await CheckIfRoleGroupExists(roleGroupId, clientId);

            await _repository.CheckIfUserExists(assignUserId);

            // A duplicate link throws ValidationException, which AssignRoleGroupsToUser collects
            // rather than aborting on.
            if (await HasUser(roleGroupId, clientId, assignUserId))
            {
                throw new ValidationException($"User with id '{assignUserId}' is already assigned to '{roleGroupId}'");
            }

            await _repository.Add(new UserRoleGroup
            {
                UsersId = assignUserId,
                RoleGroupsId = roleGroupId
            }, currentUserId, clientId);

            _logger.LogInformation($"User with id '{assignUserId}' has been added to role group with id '{roleGroupId}'");
        }

        public async Task UnassignUser(string clientId, int roleGroupId, string unassignUserId)
        {
            _logger.LogInformation($"Unassigning user '{unassignUserId}' from role group '{roleGroupId}' for client with id '{clientId}'");

            // Unlike UnassignRole, there is no user existence check here; an unknown user just
            // fails the HasUser test below and gets a ValidationException.
            await CheckIfRoleGroupExists(roleGroupId, clientId);

            if (!await HasUser(roleGroupId, clientId, unassignUserId))
            {
                throw new ValidationException($"User with id '{unassignUserId}' is not assigned to '{roleGroupId}'");
            }

            // When this repository check returns true, removal is refused with
            // PermissionDeniedException and the link stays in place.
            if (await _repository.CheckIfThereIsNoOtherUsersAssignedToUserRoleGroups(unassignUserId, roleGroupId))
            {
                throw new PermissionDeniedException($"Cannot remove last required role group {roleGroupId} for client {clientId} from user {unassignUserId}");
            }

            var userRoleGroupEntity =
                await _repository.GetEntity<UserRoleGroup>(z =>
                    z.RoleGroupsId.Equals(roleGroupId) && z.UsersId.Equals(unassignUserId), false);

            await _repository.Remove(userRoleGroupEntity);

            _logger.LogInformation($"User with id '{unassignUserId}' has been removed from role group with id '{roleGroupId}'");
        }

        private async Task CheckIfRoleGroupExists(int roleGroupId, string clientId)
        {
            // The group must exist and belong to the client with this ClientId. A group of another
            // client gets the same NotFoundException as a missing id, so callers cannot tell the
            // two apart.
            if (!await _repository.Exists<RoleGroup>(z => z.Id == roleGroupId && z.Client != null &&
                                                              z.Client.ClientId == clientId))
            {
                throw new NotFoundException($"Role group with id '{roleGroupId}' not found");
            }
        }

        private async Task<bool> HasRole(int roleGroupId, string clientId, string roleName)
        {
            // HasRole and HasUser share the same group-and-client condition and differ only in
            // which navigation collection is searched for a match.
            return await _repository.Exists<RoleGroup>(x =>
                x.Id.Equals(roleGroupId) && x.Client != null && x.Client.ClientId.Equals(clientId) &&
                x.Roles.Any(z => z.Role.Name == roleName));
        }

        private async Task<bool> HasUser(int roleGroupId, string clientId, string userId)
        {
            return await _repository.Exists<RoleGroup>(x =>
                x.Id.Equals(roleGroupId) && x.Client != null && x.Client.ClientId.Equals(clientId) &&
                x.Users.Any(z => z.UsersId.Equals(userId)));
        }
    }
}
