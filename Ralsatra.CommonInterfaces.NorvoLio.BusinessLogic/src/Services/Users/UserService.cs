/*
 * Manages user accounts. Reads project the User entity to UserViewModel through the generic
 * repository, filtered on the hidden and deleted flags. Creation runs in order: the identity
 * repository adds the account with its password, then roles are attached, then role groups, then
 * the new user is read back. Updates, activation and soft deletion first load the entity through
 * GetAndValidateUser, which rejects missing and deleted users and, unless told otherwise,
 * non-editable ones. Deleted users count as absent in GetUser and GetUserByName but still count as
 * existing in UserNameExists.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users
{
    public class UserService : IUserService
    {
        private readonly ILogger<UserService> _logger;
        private readonly IRepository _repository;
        /// <summary>
        /// Used only by CreateUser, to create the account together with its password.
        /// </summary>
        private readonly IIdentityRepository _identityRepository;

        public UserService(
            IRepository repository,
            IIdentityRepository identityRepository,
            ILogger<UserService> logger)
        {
            this._repository = repository;
            this._identityRepository = identityRepository;
            this._logger = logger;
        }

        public async Task<IEnumerable<UserViewModel>> GetUsers(bool showHidden, bool showDeleted = false)
        {
            _logger.LogInformation($"Retrieving all users with showHidden: {showHidden}, showDeleted: {showDeleted}");

            // Each flag only widens the result: with both false only users that are neither hidden
            // nor deleted come back, while showHidden true adds hidden users but still leaves out
            // deleted ones.
            return await _repository.GetList<UserViewModel, User>(x => (showHidden || !x.IsHidden) && (showDeleted || !x.IsDeleted));
        }

        [ExcludeFromCodeCoverage]
        public async Task<IEnumerable<UserViewModel>> GetUsersByRoleGroupId(int roleGroupId)
        {
            _logger.LogInformation($"Retrieving all users with roleGroup with Id {roleGroupId}");

            // Matches users through their RoleGroups join rows and applies no hidden or deleted
            // filter.
            return await _repository.GetList<UserViewModel, User>(x => x.RoleGroups.Any(z => z.RoleGroupsId == roleGroupId));
        }

        public async Task<UserViewModel> GetUser(string userId)
        {
            _logger.LogInformation($"Retrieving user with id '{userId}'");

            var user = await _repository.Get<UserViewModel, User>(x => x.Id == userId);

            // A deleted user raises the same NotFoundException as a missing one, so callers cannot
            // tell the two apart.
            if (user == null || user.IsDeleted)
            {
                throw new NotFoundException($"User with id '{userId}' not found");
            }

            return user;
        }

        public async Task<UserViewModel> GetUserByName(string userName)
        {
            _logger.LogInformation($"Retrieving user with name '{userName}'");

            var user = await _repository.Get<UserViewModel, User>(x => x.UserName == userName);

            if (user == null || user.IsDeleted)
            {
                throw new NotFoundException($"User with name '{userName}' not found");
            }

            return user;
        }

        public async Task<bool> UserNameExists(string userName)
        {
            _logger.LogInformation($"Checking if user with username '{userName}' exists");

            // Loads the entity rather than the view model and applies no IsDeleted filter, so
            // soft-deleted users are found here.
            var user = await _repository.GetEntity<User>(z => z.UserName == userName, false);
            
            if (user == null)
            {
                _logger.LogInformation($"User with username '{userName}' does not exist");
                return false;
            }
            
            // A soft-deleted user still returns true, so that user's name is reported as existing.
            if(user.IsDeleted)
            {
                _logger.LogInformation($"User with username '{userName}' exists but is marked as deleted");
                return true;
            }

            _logger.LogInformation($"User with username '{userName}' exists");
            return true;
        }

        public async Task<UserViewModel> CreateUser(string clientId, string currentUserId, AddableUser addableUser)
        {
            _logger.LogInformation($"Creating user for client with id '{clientId}'");

            // Returns the identity result together with the new user's id, which the role, role
            // group and read-back steps below use.
            var (result, id) = await _identityRepository.Add(addableUser, addableUser.Password);

            if (result.Succeeded)
            {
                _logger.LogInformation($"User '{addableUser.UserName}' has been created");
            }
            else
            {
                // The identity errors travel with the exception, and a null error list becomes a
                // null array.
                throw new ValidationException($"Failed to create user '{addableUser.UserName}'", result.Errors?.ToArray());
            }

            // These run only after the account exists, so an exception from them reaches the
            // caller with the user already created; a roles failure also stops the role groups
            // step.
            if (addableUser.Roles != null)
            {
                await AddRolesToNewUser(id, addableUser.Roles, currentUserId, clientId);
            }

            if (addableUser.RoleGroups != null)
            {
                await AddRoleGroupsToNewUser(id, addableUser.RoleGroups, currentUserId, clientId);
            }

            // Read back from the repository so the returned view reflects the roles and role
            // groups just added.
            return await _repository.Get<UserViewModel, User>(z => z.Id == id);
        }

        public async Task<UserViewModel> UpdateOwnUser(string clientId, string userId, UpdateableOwnUser updateableOwnUser)
        {
            _logger.LogInformation($"Updating user '{userId}' for client with id '{clientId}'");

            // Both public updates pass to the generic private UpdateUser; clientId is used only in
            // the log line.
            return await UpdateUser(userId, updateableOwnUser);
        }

        public async Task<UserViewModel> UpdateUser(string clientId, string userId, UpdateableUser updateableUser)
        {
            _logger.LogInformation($"Updating user '{userId}' for client with id '{clientId}'");

            return await UpdateUser(userId, updateableUser);
        }

        public async Task ToggleIsActive(string userId, string currentUserId, ActivateUserViewModel viewModel)
        {
            // Passing false keeps the IsEditable check, so non-editable users cannot be activated
            // or deactivated.
            var user = await GetAndValidateUser(userId, false);

            _logger.LogInformation(
                $"{(viewModel.IsActive ? "Activate" : "Deactivate")} user with id '{userId} by {currentUserId}'");

            user.IsActive = viewModel.IsActive;

            await _repository.Update(user, currentUserId);
        }

        [ExcludeFromCodeCoverage]
        public async Task SoftDelete(string clientId, string currentUserId, string userId)
        {
            _logger.LogInformation($"Soft removing user '{userId}' for client with id '{clientId}' by user '{currentUserId}'");

            // Passing true skips the IsEditable check, so non-editable users can be soft-deleted,
            // but an already deleted user still raises PermissionDeniedException.
            var user = await GetAndValidateUser(userId, true);

            // Checked before the flag is set, so the last user holding a required role or role
            // group is left unchanged.
            if (await _repository.IsTheLastUserAssignedToRequiredRoleOrRoleGroup(userId))
            {
                throw new PermissionDeniedException($"There is only one user with required role for client {clientId}");
            }

            // The row stays in place; only the flag changes, which the read filters above then
            // honour.
            user.IsDeleted = true;

            await _repository.Update(user, currentUserId);

            _logger.LogInformation($"User with id '{userId}' has been deleted");
        }

        /// <summary>
        /// One query fetches every named role, then each name is matched in memory, existing roles
        /// are linked one by one, and missing names are collected so all valid roles are still
        /// linked before anything is thrown. For example, with ["A","X","Y"] where only A exists, A
        /// is linked and an AggregateException holding two NotFoundExceptions is thrown.
        /// </summary>
        private async Task AddRolesToNewUser(string userId, string[] roleNames, string currentUserId, string clientId)
        {
            List<Exception> exceptions = new List<Exception>();

            var currentRoles = await _repository.GetList<RoleViewModel, Role>(x => roleNames.Contains(x.Name));

            foreach (var roleName in roleNames)
            {
                var role = currentRoles.FirstOrDefault(x => x.Name == roleName);

                if (role == null)
                {
                    exceptions.Add(new NotFoundException($"Role '{roleName}' not found"));
                }
                else
                {
                    await _repository.Add(new UserRole { UserId = userId, RoleId = role.Id }, currentUserId, clientId);
                }
            }

            // Two or more failures are wrapped together, while a single failure is rethrown
            // unwrapped so callers see the plain NotFoundException.
            if (exceptions.Count > 1)
            {
                throw new AggregateException(exceptions);
            }
            if (exceptions.Count == 1)
            {
                throw exceptions.First();
            }
        }

        /// <summary>
        /// Follows the same collect-then-throw pattern as AddRolesToNewUser. A repeated id in the
        /// array finds the same group each time and causes one Add call per occurrence.
        /// </summary>
        private async Task AddRoleGroupsToNewUser(string userId, int[] roleGroupIDs, string currentUserId, string clientId)
        {
            List<Exception> exceptions = new List<Exception>();

            var currentRoleGroups = await _repository.GetList<RoleGroupLightModel, RoleGroup>(x => roleGroupIDs.Contains(x.Id));

            foreach (var roleGroupId in roleGroupIDs)
            {
                var item = currentRoleGroups.FirstOrDefault(x => x.Id == roleGroupId);

                if (item == null)
                {
                    exceptions.Add(new NotFoundException($"Role's group '{roleGroupId}' not found"));
                }
                else
                {
                    await _repository.Add(new UserRoleGroup { UsersId = userId, RoleGroupsId = roleGroupId }, currentUserId, clientId);
                }
            }

            if (exceptions.Count > 1)
            {
                throw new AggregateException(exceptions);
            }
            if (exceptions.Count == 1)
            {
                throw exceptions.First();
            }
        }

        /// <summary>
        /// TModel is the update DTO; the repository maps its values onto the loaded entity. The
        /// third argument is the edited user's id, whereas ToggleIsActive and SoftDelete pass the
        /// caller's id.
        /// </summary>
        private async Task<UserViewModel> UpdateUser<TModel>(string userId, TModel viewModel) where TModel : class
        {
            var user = await GetAndValidateUser(userId, false);

            await _repository.Update<User, TModel>(user, viewModel, userId);

            // Read back as a view model so the caller receives the state after the mapping.
            return await _repository.Get<UserViewModel, User>(z => z.Id == user.Id);
        }

        /// <summary>
        /// The checks run in order: missing gives NotFoundException, deleted gives
        /// PermissionDeniedException, then non-editable gives PermissionDeniedException unless
        /// ignoreIsEditable is true.
        /// </summary>
        private async Task<User> GetAndValidateUser(string id, bool ignoreIsEditable)
        {
            var user = await _repository.GetEntity<User>(z => z.Id == id, false);

            if (user == null)
            {
                throw new NotFoundException($"User with id '{id}' not found");
            }

            if (user.IsDeleted)
            {
                throw new PermissionDeniedException($"User with id '{id}' is deleted");
            }
            
            if(ignoreIsEditable)
            {
                return user;
            }

            if (!user.IsEditable)
            {
                throw new PermissionDeniedException($"User with id '{id}' is not editable");
            }

            return user;
        }


    }
}
