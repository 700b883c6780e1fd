/*
 * Exposes PUT upsert endpoints that create or update a user by name during migration, reachable
 * under both api/Users-Migration and api/v1/Users-Migration. Both actions reject an empty name
 * with an ApiErrorResponse. They then call AddOrUpdateUser with the caller's client id, the name,
 * the body and a flag that is true only on the local route. The returned MigrationResult is sent
 * with 400 when IsSuccessfulResult is false and with 200 otherwise, so clients get the same body
 * type either way.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    /// <summary>
    /// User migration endpoints
    /// </summary>
    [RequireHttps]
    [Route("api/Users-Migration")]
    [Route("api/v1/Users-Migration")]
    [PermissionValidationFilter(null, "identity_setup")]
    public class UsersMigrationController : AuthorizeController
    {
        private readonly IUserMigrationService _userMigrationService;

        public UsersMigrationController(IUserMigrationService userMigrationService)
        {
            _userMigrationService = userMigrationService;
        }

        /// <summary>
        /// Creates a local user if it does not exist. Updates the user if it exists.
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <param name="user">The user</param>
        [HttpPut("local/{userName}")]
        [ProducesResponseType(typeof(MigrationResult), 200)]
        [ProducesResponseType(typeof(MigrationResult), 400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> CreateOrUpdateLocalUser(string userName, [FromBody] MigrationUser user)
        {
            // IsNullOrEmpty lets a whitespace-only name through to the service.
            if (string.IsNullOrEmpty(userName))
            {
                return BadRequest(new ApiErrorResponse
                {
                    StatusCode = 400,
                    Message = "UserName cannot be empty"
                });
            }

            // This action differs from CreateOrUpdateUser only in the true flag and in lacking
            // OnlineModeFilter. Routing prefers the literal segment, so PUT local/x reaches this
            // action, while PUT local reaches CreateOrUpdateUser with userName "local".
            var result = await _userMigrationService.AddOrUpdateUser(User.GetClientId(), userName, user, true);

            // A failed result is not thrown. It is returned as the 400 body, the same object the
            // client would get on success.
            if (!result.IsSuccessfulResult)
            {
                return BadRequest(result);
            }

            return Ok(result); 
        }

        /// <summary>
        /// Creates a user if it does not exist. Updates the user if it exists.
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <param name="user">The user</param>
        [HttpPut("{userName}")]
        [ProducesResponseType(typeof(MigrationResult), 200)]
        [ProducesResponseType(typeof(MigrationResult), 400)]
        [ProducesResponseType(401)]
        [OnlineModeFilter]
        public async Task<IActionResult> CreateOrUpdateUser(string userName, [FromBody] MigrationUser user)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return BadRequest(new ApiErrorResponse
                {
                    StatusCode = 400,
                    Message = "UserName cannot be empty"
                });
            }

            // The false flag is what separates this upsert from the local one.
            var result = await _userMigrationService.AddOrUpdateUser(User.GetClientId(), userName, user, false);

            if (!result.IsSuccessfulResult)
            {
                return BadRequest(result);
            }

            return Ok(result);
        }
    }
}
