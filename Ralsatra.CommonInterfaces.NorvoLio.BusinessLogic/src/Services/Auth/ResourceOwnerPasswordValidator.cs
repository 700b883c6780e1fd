/*
 * Checks a username and password for the IdentityServer resource owner password grant, with
 * ASP.NET Identity's SignInManager doing the password check and lockout counting. ValidateAsync
 * runs its checks in a fixed order: user exists, not already locked out, password correct, user
 * active and not deleted, password not expired. The first failing check sets an invalid_grant
 * result through GetResult and returns. Only a user who passes every check gets a success result.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Enums;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using IdentityServer4.Models;
using IdentityServer4.Validation;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth
{
    public class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
    {
        private readonly SignInManager<User> _signInManager;
        private readonly IRepository _repository;
        private readonly IIdentityRepository _identityRepository;
        /// <summary>
        /// Key under which GetResult puts the human-readable error text in the custom response.
        /// </summary>
        private const string MSG = "message";

        public ResourceOwnerPasswordValidator(
            IRepository repository,
            IIdentityRepository identityRepository,
            SignInManager<User> signInManager
        )
        {
            _repository = repository;
            _signInManager = signInManager;
            _identityRepository = identityRepository;
        }

        public async Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
        {
            // An unknown name falls through to the else branch and gets the same E01 as a wrong
            // password.
            User user = await _identityRepository.GetByName(context.UserName);
            if (user != null)
            {
                // Checked before the password attempt so a locked-out user gets E04 even with the
                // right password. LockoutEnd.Value is read on the assumption that a locked-out
                // user has an end time.
                if (await _signInManager.UserManager.IsLockedOutAsync(user))
                {
                    context.Result = GetResult(GrantsValidationErrorCode.E04,
                        lockedUntil: user.LockoutEnd.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ"));
                    return;
                }
                // Users with this role sign in with lockoutOnFailure false, so their failed
                // attempts never count toward a lockout.
                var hasLockOutPrevention = await _repository.UserHasRole(user.Id, "PREVENT_USER_LOCK_OUT");
                SignInResult signInResult = await _signInManager.PasswordSignInAsync(user, context.Password, false, !hasLockOutPrevention);
                // A failed attempt that itself triggers the lockout skips this branch and reaches
                // the E04 check below.
                if (!signInResult.Succeeded && !signInResult.IsLockedOut)
                {
                    context.Result = GetResult(GrantsValidationErrorCode.E01);
                    return;
                }

                if (signInResult.IsLockedOut)
                {
                    context.Result = GetResult(GrantsValidationErrorCode.E04,
                        lockedUntil: user.LockoutEnd.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ"));
                    return;
                }
            }
            else
            {
                context.Result = GetResult(GrantsValidationErrorCode.E01);
                return;
            }

            // Runs only after the password succeeds. If the user is both inactive and deleted, the
            // message says deleted.
            if ((!user.IsActive) || user.IsDeleted)
            {
                context.Result = GetResult(GrantsValidationErrorCode.E02, user.IsDeleted);
                return;
            }
            // The value must equal true.ToString(), which is "True" with a capital T.
            var isPasswordExpirationEnabled = await _repository.Exists<Setting>(z => z.Key == "enable-password-expiration" && z.Value == true.ToString());
            if (isPasswordExpirationEnabled)
            {
                var preventPasswordExpiration = await _repository.UserHasRole(user.Id, "PREVENT_USER_PASSWORD_EXPIRATION");
                var passwordExpiration = await _repository.GetEntity<Setting>(z => z.Key == "password-expiration", false);
                if (!preventPasswordExpiration)
                {
                    // Example: a password changed 100 days ago with the setting at 90 is more than
                    // 90 days old, so E03.
                    if (user.LastPasswordChangedDate.AddDays(passwordExpiration.ToIntValue()) < DateTime.UtcNow)
                    {
                        context.Result = GetResult(GrantsValidationErrorCode.E03);
                        return;
                    }
                }
            }

            // On success the subject is the user's Id.
            context.Result = new GrantValidationResult(user.Id, "NorvoLio Bearer JWT");
        }

        /// <summary>
        /// Builds an invalid_grant error whose description is the enum name, such as "E01", plus a
        /// dictionary carrying the message.
        /// </summary>
        private static GrantValidationResult GetResult(GrantsValidationErrorCode errorCode, bool isDeleted = false, string lockedUntil = null)
        {
            string errorMessage;
            Dictionary<string, object> customResult;
            switch (errorCode)
            {
                case GrantsValidationErrorCode.E01:
                    errorMessage = "Incorrect password or username.";
                    break;
                case GrantsValidationErrorCode.E02:
                    errorMessage = $"User is {(isDeleted ? "deleted": "deactivated")}.";
                    break;
                case GrantsValidationErrorCode.E03:
                    errorMessage = "User's password expired.";
                    break;
                case GrantsValidationErrorCode.E04:
                    errorMessage = $"User is locked out";
                    break;
                // Any other code gets a null message, but the MSG key is still added.
                default:
                    errorMessage = null;
                    break;
            }
            customResult = new Dictionary<string, object> { { MSG, errorMessage } };
            // Only the E04 calls pass lockedUntil, so only lockout errors carry it.
            if (!string.IsNullOrWhiteSpace(lockedUntil))
            {
                customResult.Add("lockedUntil", lockedUntil);
            }
            return new GrantValidationResult(TokenRequestErrors.InvalidGrant, errorCode.ToString(), customResult);
        }
    }
}
