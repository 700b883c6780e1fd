/*
 * Wraps the ASP.NET Core Identity UserManager for looking up, creating and updating users and for
 * changing passwords. Each store operation runs while holding the static semaphore inherited from
 * BaseRepository. The semaphore is awaited and released in a finally block, so operations
 * from different instances run one at a time. View models are mapped onto User entities with
 * AutoMapper before they are saved. ChangeUserPassword looks the user up through GetByName, which
 * takes and releases the semaphore itself, and then takes the semaphore again for the change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Identity;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    public class IdentityRepository : BaseRepository, IIdentityRepository
    {
        private readonly UserManager<User> _userManager;

        public IdentityRepository(IMapper mapper, UserManager<User> userManager) : base(mapper)
        {
            _userManager = userManager;
        }

        /// <summary>
        /// FindByNameAsync matches on the normalized name, and the ordinal Equals check then makes
        /// the lookup case-sensitive: with a stored "Alice", a request for "alice" returns null.
        /// </summary>
        public async Task<User> GetByName(string userName)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var user = await _userManager.FindByNameAsync(userName);

                return user == null || !user.UserName.Equals(userName) ? null : user;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// The Id is generated before the lock is taken and is returned only when creation
        /// succeeds; otherwise null comes back with the failing result. A blank password creates
        /// the user without one and leaves LastPasswordChangedDate unset.
        /// </summary>
        public async Task<(IdentityResult Result, string Id)> Add<TViewModel>(TViewModel viewModel, string password)
            where TViewModel : class
        {
            var entity = Mapper.Map<User>(viewModel);
            if (string.IsNullOrEmpty(entity.Id))
            {
                entity.Id = Guid.NewGuid().ToString();
            }

            await DbSemaphore.WaitAsync();
            try
            {
                IdentityResult identityResult;
                if (!string.IsNullOrWhiteSpace(password))
                {
                    entity.LastPasswordChangedDate = DateTime.UtcNow;
                    identityResult = await _userManager.CreateAsync(entity, password);
                }
                else
                {
                    identityResult = await _userManager.CreateAsync(entity);
                }

                return (identityResult, identityResult.Succeeded ? entity.Id : null);
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        [ExcludeFromCodeCoverage]
        public async Task<IdentityResult> Update(User user, UserViewModel viewModel)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                // Mapper.Map copies the view model onto the existing user instead of building a
                // new entity, so UpdateAsync saves that same user object.
                user =  Mapper.Map(viewModel, user);
                return await _userManager.UpdateAsync(user);
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        [ExcludeFromCodeCoverage]
        public async Task<IdentityResult> SetPasswordHash(string userId, string passwordHash)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                // The given hash is stored as it is, without hashing or validation, and the change
                // date is set to the current UTC time.
                var user = await _userManager.FindByIdAsync(userId);
                user.PasswordHash = passwordHash;
                user.LastPasswordChangedDate = DateTime.UtcNow;
                var identityResult = await _userManager.UpdateAsync(user);
            
                return identityResult;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        [ExcludeFromCodeCoverage]
        public async Task SetPassword(User user, string password, DateTime lastPasswordChangeDate)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                // The password is hashed with the manager's PasswordHasher. The caller's date is
                // recorded instead of the current time, CachedAt is set to the current UTC time,
                // and the result of UpdateAsync is discarded.
                var passwordHash = _userManager.PasswordHasher.HashPassword(user, password);
                user.LastPasswordChangedDate = lastPasswordChangeDate;
                user.PasswordHash = passwordHash;
                user.CachedAt = DateTimeOffset.UtcNow;
                await _userManager.UpdateAsync(user);
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Throws NotFoundException for an unknown user name or one that differs in case. Throws
        /// ValidationException when the new password equals the current one by ordinal comparison,
        /// or when Identity rejects the change.
        /// </summary>
        public async Task ChangeUserPassword(ChangeUserPasswordViewModel viewModel)
        {
            var user = await GetByName(viewModel.Username);
            if (user == null)
            {
                throw new NotFoundException($"User with username '{viewModel.Username}' not found");
            }

            if (viewModel.CurrentPassword.Equals(viewModel.NewPassword))
            {
                throw new ValidationException($"New password supplied is the same as the previous password. Please supply a different new password.");
            }

            await DbSemaphore.WaitAsync();
            try
            {
                // The date is set before ChangePasswordAsync, so it is already on the user object
                // that the call saves.
                user.LastPasswordChangedDate = DateTime.UtcNow;
                var identityResult = await _userManager.ChangePasswordAsync(user, viewModel.CurrentPassword, viewModel.NewPassword);
                if (!identityResult.Succeeded)
                {
                    // Error descriptions are joined with ", ", so "Too short" and "No digit" give
                    // "Too short, No digit"; with no errors, the message ends with nothing after
                    // "errors".
                    var errors = identityResult.Errors.Any()
                        ? identityResult.Errors.Select(e => e.Description).Aggregate((x, y) => x + ", " + y)
                        : null;
                    throw new ValidationException($"Change password for username '{viewModel.Username}' failed with errors {errors}");
                }

                // The forced-change flag is cleared only when MustChangePassword and
                // IsPasswordChangeForced are both true. This happens in a second update, after the
                // new password has already been saved.
                if (user.MustChangePassword && user.IsPasswordChangeForced)
                {
                    user.MustChangePassword = false;
                    identityResult = await _userManager.UpdateAsync(user);
                    if (!identityResult.Succeeded)
                    {
                        throw new ValidationException($"Update user with Id '{user.Id}' value 'MustChangePassword' failed");
                    }
                }
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        [ExcludeFromCodeCoverage]
        public async Task<IdentityResult> ChangeOtherUserPassword(string userId, string newPassword)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var user = await _userManager.FindByIdAsync(userId);
                if (user == null)
                {
                    throw new NotFoundException($"User with id '{userId}' not found");
                }

                // Only the first registered password validator is run, and with none registered
                // any password is accepted. A failing result is returned without changing the
                // user.
                if (_userManager.PasswordValidators.Any())
                {
                    var result = await _userManager.PasswordValidators[0].ValidateAsync(_userManager, user, newPassword);
                    if (!result.Succeeded)
                    {
                        return result;
                    }
                }

                // Hashing the password here and saving with UpdateAsync sets it without needing
                // the current password.
                user.PasswordHash = _userManager.PasswordHasher.HashPassword(user, newPassword);
                user.LastPasswordChangedDate = DateTime.UtcNow;
                var identityResult = await _userManager.UpdateAsync(user);
                    
                return identityResult;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        [ExcludeFromCodeCoverage]
        public async Task<bool> CheckUserPassword(string userId, PasswordViewModel userPassword)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var user = await _userManager.FindByIdAsync(userId);
                    // Returns whether the supplied password matches the stored hash of the user
                    // found by id.
                    var valid = await _userManager.CheckPasswordAsync(user, userPassword.Password);

                return valid;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }
    }
}
