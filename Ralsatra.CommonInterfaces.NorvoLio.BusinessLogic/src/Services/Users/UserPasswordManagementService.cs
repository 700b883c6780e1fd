/*
 * Passes password operations to the identity repository and logs each request first. Only
 * ChangeOtherUserPassword inspects the outcome: it turns a failed IdentityResult into a
 * ValidationException carrying the errors. The other two methods hand back whatever the repository
 * call yields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users
{
    [ExcludeFromCodeCoverage]
    public class UserPasswordManagementService : IUserPasswordManagementService
    {
        private readonly ILogger<UserPasswordManagementService> _logger;

        private readonly IIdentityRepository _identityRepository;

        public UserPasswordManagementService(IIdentityRepository identityRepository, ILogger<UserPasswordManagementService> logger)
        {
            _identityRepository = identityRepository;
            _logger = logger;
        }

        public async Task ChangeUserPassword(ChangeUserPasswordViewModel currentUserPassword)
        {
            _logger.LogInformation($"Changing password for user with username '{currentUserPassword.Username}'");

            // No result is inspected here, so the caller sees only what the repository call does.
            await _identityRepository.ChangeUserPassword(currentUserPassword);
        }

        public async Task<bool> ChangeOtherUserPassword(string clientId, string userId, ChangeOtherUserPasswordViewModel userPassword)
        {
            // clientId appears only in this log message and is not passed on.
            _logger.LogInformation($"Changing user '{userId}' password for client with id '{clientId}'");

            var result = await _identityRepository.ChangeOtherUserPassword(userId, userPassword.NewPassword);

            if (!result.Succeeded)
            {
                // The IdentityResult errors travel with the exception, so callers can report each
                // failure reason.
                throw new ValidationException($"Change password for user '{userId}' failed", result?.Errors?.ToArray());
            }

            // Failure throws above, so reaching this line means the value is always true.
            return result.Succeeded;
        }

        public async Task<bool> CheckUserPassword(string currentUserId, PasswordViewModel userPassword)
        {
            _logger.LogInformation($"Check user '{currentUserId}' password.");

            return await _identityRepository.CheckUserPassword(currentUserId, userPassword);
        }
    }
}
