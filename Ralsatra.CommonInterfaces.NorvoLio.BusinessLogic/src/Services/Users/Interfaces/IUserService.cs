/*
 * Declares asynchronous user management. It covers listing users with hidden and deleted filters,
 * listing a role group's users, lookup by id or name, creating users, updating one's own user or
 * another user, toggling activity, soft deletion and a check of whether a name exists.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces
{
    public interface IUserService
    {
        /// <summary>
        /// showDeleted defaults to false, so a call that passes only showHidden uses that default.
        /// </summary>
        Task<IEnumerable<UserViewModel>> GetUsers(bool showHidden, bool showDeleted = false);
        Task<IEnumerable<UserViewModel>> GetUsersByRoleGroupId(int roleGroupId);
        Task<UserViewModel> GetUser(string userId);
        Task<UserViewModel> GetUserByName(string userName);
        Task<UserViewModel> CreateUser(string clientId, string currentUserId, AddableUser addableUser);
        Task<UserViewModel> UpdateOwnUser(string clientId, string currentUserId, UpdateableOwnUser updateableOwnUser);
        Task<UserViewModel> UpdateUser(string clientId, string userId, UpdateableUser updateableUser);
        Task ToggleIsActive(string userId, string currentUserId, ActivateUserViewModel viewModel);
        /// <summary>
        /// The only deletion this interface offers is the soft delete.
        /// </summary>
        Task SoftDelete(string clientId, string currentUserId, string userId);
        Task<bool> UserNameExists(string userName);
    }
}
