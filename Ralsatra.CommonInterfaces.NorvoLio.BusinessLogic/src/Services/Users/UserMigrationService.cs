/*
 * Imports one migrated user into the identity store, creating it or overwriting an existing
 * account with the same user name, then resetting its password hash and role links.
 * AddOrUpdateUser finds the user by name through the identity repository and rejects soft-deleted
 * accounts and ids held by a different user name. It then creates or updates the account through
 * the identity repository and rebuilds the UserRole rows through the generic repository. These
 * cases are reported through MigrationResult statuses, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Enums;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users
{
    public class UserMigrationService : IUserMigrationService
    {
        private readonly ILogger<UserMigrationService> _logger;

        private readonly IRepository _repository;

        private readonly IIdentityRepository _identityRepository;

        public UserMigrationService(IRepository repository, IIdentityRepository identityRepository, ILogger<UserMigrationService> logger)
        {
            _repository = repository;
            _identityRepository = identityRepository;
            _logger = logger;
        }

        public async Task<MigrationResult> AddOrUpdateUser(string clientId, string userName, MigrationUser migrationUser, bool isLocalUser = false)
        {
            var user = await _identityRepository.GetByName(userName);

            if (user != null)
            {
                // A soft-deleted account is refused before any write. A live account only gets
                // logged and falls through to be overwritten.
                if (user.IsDeleted)
                {
                    var message = $"User with userName '{userName}' is set as deleted and cannot be modified";
                    _logger.LogWarning(message);

                    return new MigrationResult
                    {
                        Status = MigrationStatus.Failed,
                        Message = message
                    };
                }

                _logger.LogInformation($"User with userName '{userName}' already exists. User will be overriden");
            }

            // The row with the same user name is excluded, so re-migrating a user under its own id
            // passes. Only a different user already holding migrationUser.Id blocks the import.
            if (await _repository.Exists<User>(u => u.Id == migrationUser.Id && u.UserName != userName))
            {
                var message = $"User with id '{migrationUser.Id}' already exists";
                _logger.LogInformation(message);

                return new MigrationResult
                {
                    Status = MigrationStatus.UseridAlreadyExists,
                    Message = message,
                    UserId = migrationUser.Id
                };
            }

            _logger.LogInformation($"Adding {(isLocalUser ? "LOCAL" : string.Empty)} user with name '{userName}' by migration");
            // Id priority: an existing account keeps its stored Id even if migrationUser.Id
            // differs. Otherwise migrationUser.Id is used, and a new GUID is generated only when
            // it is null.
            var viewModel = new UserViewModel
            {
                Id = !string.IsNullOrEmpty(user?.Id) ? user.Id : migrationUser.Id ?? Guid.NewGuid().ToString(),
                FirstName = migrationUser.FirstName,
                LastName = migrationUser.LastName,
                UserName = userName,
                IsEditable = migrationUser.IsEditable,
                IsHidden = migrationUser.IsHidden,
                IsActive = migrationUser.IsActive,
                IsPasswordChangeForced = migrationUser.IsPasswordChangeForced,
                IsLocal = isLocalUser,
                IsDeleted = migrationUser.IsDeleted
            };

            IdentityResult result;
            // Whether the user-name lookup found an account decides between Update and Add. The
            // second element of Add's tuple is discarded.
            if (user != null)
            {
                result = await _identityRepository.Update(user, viewModel);
            }
            else
            {
                (result, _) = await _identityRepository.Add(viewModel);
            }

            // create user or update when existing previously
            if (!result.Succeeded)
            {
                // Errors are joined as "Code: Description" separated by commas, so two errors give
                // "A: x, B: y".
                var message = result.Errors.Select(e => $"{e.Code}: {e.Description}").Aggregate(
                    (a, b) => $"{a}, {b}");
                _logger.LogWarning(message);

                return new MigrationResult
                {
                    Status = MigrationStatus.Failed,
                    Message = message
                };
            }

            // remove roles
            if (user != null)
            {
                // Old role links are removed only after the identity write succeeds, so a failed
                // write leaves the previous roles untouched. Dropping every prior link makes the
                // final set match the requested names.
                var userRoles = await _repository.GetEntities<UserRole>(ur => ur.UserId == user.Id);
                await _repository.RemoveRange(userRoles);
            }

            // set password
            await _identityRepository.SetPasswordHash(viewModel.Id, migrationUser.PasswordHash);

            var failedRoles = new List<string>();

            // if there are no roles to assign, mark as done
            if (migrationUser.RoleNames == null)
            {
                // A null RoleNames ends here as Success with no roles. An empty list goes on to
                // the role query and also ends as Success.
                return new MigrationResult { Status = MigrationStatus.Success, UserId = viewModel.Id };
            }

            // assign roles
            var roles = await _repository.GetList<RoleViewModel, Entities.Models.Role>(z => migrationUser.RoleNames.Contains(z.Name));

            // Each requested name is matched in memory against the roles loaded by the single
            // query above. A name listed twice is processed twice.
            foreach (var roleName in migrationUser.RoleNames)
            {
                var role = roles.FirstOrDefault(r => r.Name == roleName);
                if (role == null)
                {
                    failedRoles.Add(roleName);
                }
                else
                {
                    // clientId is passed only to this repository call.
                    await _repository.Add(new UserRole
                    {
                        UserId = viewModel.Id,
                        RoleId = role.Id
                    }, clientId: clientId);
                }
            }

            // if any failures, return failed result
            if (failedRoles.Any())
            {
                // Unresolved names do not undo the account write or the links already added. For
                // example, two missing roles give "Failed to assign following roles: Admin,
                // Audit".
                return new MigrationResult
                {
                    Status = MigrationStatus.SuccessWithoutRoles,
                    Message = $"Failed to assign following roles: {failedRoles.Aggregate((a, b) => $"{a}, {b}")}",
                    UserId = viewModel.Id
                };
            }

            return new MigrationResult { Status = MigrationStatus.Success, UserId = viewModel.Id };
        }
    }
}
