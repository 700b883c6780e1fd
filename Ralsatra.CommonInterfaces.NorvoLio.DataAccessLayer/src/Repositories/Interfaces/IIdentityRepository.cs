/*
 * Contract for user account operations, most of which return ASP.NET Core Identity IdentityResult
 * values: finding a user by name, creating one from any view model with an optional password
 * (returning the new id alongside the result), updating from a UserViewModel, and setting,
 * hashing, changing and checking passwords.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces
{
    public interface IIdentityRepository
    {
        Task<User> GetByName(string userName);

        Task<(IdentityResult Result, string Id)> Add<TViewModel>(TViewModel viewModel, string password = null) where TViewModel : class;

        Task<IdentityResult> Update(User user, UserViewModel viewModel);

        Task SetPassword(User user, string password, System.DateTime lastPasswordChangeDate);

        Task<IdentityResult> SetPasswordHash(string userId, string passwordHash);

        Task ChangeUserPassword(ChangeUserPasswordViewModel currentUserPassword);

        Task<IdentityResult> ChangeOtherUserPassword(string userId, string newPassword);

        Task<bool> CheckUserPassword(string userId, PasswordViewModel userPassword);
    }
}
