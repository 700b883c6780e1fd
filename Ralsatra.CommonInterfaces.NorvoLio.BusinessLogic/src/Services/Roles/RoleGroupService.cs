/*
 * Reads, creates, updates and deletes role groups, each scoped to a client identified by its
 * external ClientId string. Every lookup filters on the group's Client, so a group id belonging to
 * another client behaves like a missing one. Create and update resolve that string to the client's
 * key with GetClientId and write it into the incoming DTO. They then save through the repository
 * and read the group back through GetRoleGroup to return a view model. Delete refuses required
 * groups when the current user is non-blank, and refuses groups still linked to users.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles
{
    public class RoleGroupService : IRoleGroupService
    {
        private readonly ILogger<RoleGroupService> _logger;
        private readonly IRepository _repository;

        public RoleGroupService(IRepository repository, ILogger<RoleGroupService> logger)
        {
            _repository = repository;
            _logger = logger;
        }

        [ExcludeFromCodeCoverage]
        public async Task<IList<RoleGroupViewModel>> GetRoleGroups(string clientId)
        {
            _logger.LogInformation($"Retrieving role groups for client with id '{clientId}'");

            // Only groups with a Client whose ClientId matches are returned, so groups with no
            // client are never included.
            return await _repository.GetList<RoleGroupViewModel, RoleGroup>(x =>
                x.Client != null && x.Client.ClientId == clientId);
        }

        [ExcludeFromCodeCoverage]
        public async Task<RoleGroupViewModel> GetRoleGroup(string clientId, int roleGroupId)
        {
            _logger.LogInformation($"Retrieving role group with id '{roleGroupId}' for client with id '{clientId}'");

            var role = await _repository.Get<RoleGroupViewModel, RoleGroup>(x =>
                x.Client != null && x.Client.ClientId == clientId && x.Id == roleGroupId);

            // A null result becomes NotFoundException, so callers of GetRoleGroup and
            // GetRoleGroupByName never receive null.
            if (role is null)
            {
                throw new NotFoundException($"Role group with id '{roleGroupId}' for client with id '{clientId}' not found");
            }

            return role;
        }

        [ExcludeFromCodeCoverage]
        public async Task<RoleGroupViewModel> GetRoleGroupByName(string clientId, string roleGroupName)
        {
            _logger.LogInformation($"Retrieving role group with name '{roleGroupName}' for client with id '{clientId}'");

            var role = await _repository.Get<RoleGroupViewModel, RoleGroup>(x =>
                x.Client != null && x.Client.ClientId == clientId && x.Name == roleGroupName);

            if (role is null)
            {
                throw new NotFoundException($"Role group with name '{roleGroupName}' for client with id '{clientId}' not found");
            }

            return role;
        }

        public async Task<RoleGroupViewModel> CreateRoleGroup(string clientId, string userId,
            UpdateableRoleGroup updateableRoleGroup)
        {
            _logger.LogInformation($"Creating role group '{updateableRoleGroup.Name}' for client with id '{clientId}'");

            // The caller's DTO is modified: its ClientId is overwritten with the key resolved from
            // clientId, so any value sent in the request is replaced.
            updateableRoleGroup.ClientId = await _repository.GetClientId(clientId);
            var role = await _repository.Add<RoleGroup, UpdateableRoleGroup>(updateableRoleGroup, userId, clientId);

            _logger.LogInformation($"Role group '{updateableRoleGroup.Name}' has been added");

            // Reading back through GetRoleGroup yields the view-model shape under the same client
            // filter. If the new row cannot be read under clientId, NotFoundException is thrown
            // after the add has already been made.
            return await GetRoleGroup(clientId, role.Id);
        }

        public async Task<RoleGroupViewModel> UpdateRoleGroup(string clientId, string userId, int roleGroupId,
            UpdateableRoleGroup updateableRoleGroup)
        {
            _logger.LogInformation($"Updating role group '{roleGroupId}' for client with id '{clientId}'");

            var entity = await GetEntity(clientId, roleGroupId);

            if (entity is null)
            {
                throw new NotFoundException($"Role group with id '{roleGroupId}' not found");
            }

            // As in CreateRoleGroup, the DTO's ClientId is replaced with the resolved key before
            // Update is called.
            updateableRoleGroup.ClientId = await _repository.GetClientId(clientId);

            await _repository.Update(entity, updateableRoleGroup, userId, clientId);

            _logger.LogInformation($"Role group with id '{roleGroupId}' has been updated");

            return await GetRoleGroup(clientId, roleGroupId);
        }

        public async Task DeleteRoleGroup(string clientId, string currentUserId, int roleGroupId)
        {
            _logger.LogInformation($"Deleting role group '{roleGroupId}' for client with id '{clientId}'");

            var roleGroupEntity = await GetEntity(clientId, roleGroupId);

            if (roleGroupEntity is null)
            {
                throw new NotFoundException($"Role group with id '{roleGroupId}' not found");
            }

            // A required group can be deleted only when currentUserId is null, empty or
            // whitespace. For example, an empty string passes this check, while any non-blank id
            // is refused.
            if (roleGroupEntity.IsRequired && !string.IsNullOrWhiteSpace(currentUserId))
            {
                throw new PermissionDeniedException(
                    $"Role's group '{roleGroupEntity.Name}' is required.");
            }

            // Any user link blocks deletion with ValidationException. This query has no client
            // condition, but roleGroupId was already proven above to belong to the client. Role
            // links are not checked here.
            if (await _repository.Exists<UserRoleGroup>(z => z.RoleGroupsId == roleGroupId))
            {
                throw new ValidationException(
                        $"Role group with id '{roleGroupId}' is assigned to user.");
            }

            await _repository.Remove(roleGroupEntity);

            _logger.LogInformation($"Role group with id '{roleGroupId}' has been deleted");
        }

        /// <summary>
        /// Used by both update and delete. Because the group is matched on id and client together,
        /// a null result means either there is no such id or the group belongs to another client.
        /// </summary>
        private async Task<RoleGroup> GetEntity(string clientId, int roleGroupId)
        {
            return await _repository.GetEntity<RoleGroup>(x =>
                x.Client != null && x.Client.ClientId == clientId && x.Id == roleGroupId, false);
        }
    }
}
