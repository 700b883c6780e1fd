/*
 * Declares password operations: changing another user's password within a client, changing the
 * current user's password, and checking a password for the current user. The first and the last
 * return a bool.
 */
using System.Threading.Tasks;

using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces
{
    public interface IUserPasswordManagementService
    {
        Task<bool> ChangeOtherUserPassword(string clientId, string userId, ChangeOtherUserPasswordViewModel userPassword);
        Task ChangeUserPassword(ChangeUserPasswordViewModel currentUserPassword);
        Task<bool> CheckUserPassword(string currentUserId, PasswordViewModel userPassword);
    }
}
