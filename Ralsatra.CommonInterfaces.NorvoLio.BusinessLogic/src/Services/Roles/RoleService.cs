/*
 * Lists roles, adds them singly or in bulk, and deletes them, with role names kept unique per
 * client. AddRole resolves the client's key, refuses a duplicate name, stamps the key on the DTO,
 * saves it and reads the stored role back. AddRoles calls AddRole for each item and records a
 * status per name instead of throwing on duplicates. DeleteRole looks the role up under the client
 * and refuses required roles when the current user is non-blank.
 */
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles
{
    public class RoleService : IRoleService
    {
        private readonly ILogger<RoleService> _logger;
        private readonly IRepository _repository;

        public RoleService(IRepository repository, ILogger<RoleService> logger)
        {
            _repository = repository;
            _logger = logger;
        }

        public async Task<IList<RoleViewModel>> GetAllRoles()
        {
            // No filter is passed here, whereas GetClientRoles below restricts the list to one
            // client's roles.
            return await _repository.GetList<RoleViewModel, Role>(null);
        }

        public async Task<IList<RoleViewModel>> GetClientRoles(string clientId)
        {
            return await _repository.GetList<RoleViewModel, Role>(r =>
                r.Client != null && r.Client.ClientId == clientId);
        }

        public async Task<BulkAddRolesResult> AddRoles(string clientId, string userId, AddableRole[] rolesData)
        {
            _logger.LogInformation($"Adding multiple roles for client {clientId}");

            var result = new BulkAddRolesResult { Results = new List<AddRoleResult>() };
            // Only ValidationException, which AddRole throws for a duplicate name, becomes
            // AlreadyExists. Any other exception leaves the method, and the results gathered so
            // far are not returned. Results follow the input order with one entry per item, so a
            // name repeated in rolesData gets an entry for each occurrence.
            foreach (var roleData in rolesData)
            {
                try
                {
                    await AddRole(clientId, userId, roleData);
                    result.Results.Add(new AddRoleResult { RoleName = roleData.Name, Status = AddRoleStatus.Success });
                }
                catch (ValidationException)
                {
                    result.Results.Add(new AddRoleResult { RoleName = roleData.Name, Status = AddRoleStatus.AlreadyExists });
                }
            }

            _logger.LogInformation($"Adding multiple roles has been finished");

            return result;
        }

        public async Task<RoleViewModel> AddRole(string clientId, string userId, AddableRole roleData)
        {
            _logger.LogInformation($"Adding role {roleData.Name} for client {clientId}");

            var clientEntityId = await _repository.GetClientId(clientId);

            // Uniqueness is per client: the same name under another client does not block the add.
            if (await _repository.Exists<Role>(r => r.ClientId == clientEntityId && r.Name == roleData.Name))
            {
                throw new ValidationException($"Role '{roleData.Name}' already exists for client '{clientId}'");
            }

            // ClientId is set only after the duplicate check and overwrites any value the caller
            // sent.
            roleData.ClientId = clientEntityId;

            await _repository.Add<Role, AddableRole>(roleData, userId, clientId);

            // The role is read back by name and client key, the same pair the duplicate check
            // used.
            return await _repository.Get<RoleViewModel, Role>(z => z.Name == roleData.Name && z.ClientId == clientEntityId);
        }

        public async Task DeleteRole(string clientId, string currentUserId, string roleName)
        {
            _logger.LogInformation($"Deleting role {roleName} of client {clientId}");

            var roleEntity =
                await _repository.GetEntity<Role>(r => r.Client != null && r.Client.ClientId == clientId && r.Name == roleName, false);

            if (roleEntity is null)
            {
                throw new NotFoundException($"Role '{roleName}' doesn't exist for client '{clientId}'");
            }

            // Same rule as DeleteRoleGroup: a required role can be deleted only when currentUserId
            // is null, empty or whitespace.
            if (roleEntity.IsRequired && !string.IsNullOrWhiteSpace(currentUserId))
            {
                throw new PermissionDeniedException(
                    $"Role '{roleName}' is required.");
            }

            await _repository.Remove(roleEntity);
        }
    }
}
