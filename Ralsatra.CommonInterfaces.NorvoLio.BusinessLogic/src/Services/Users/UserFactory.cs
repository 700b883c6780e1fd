/*
 * Turns a sign-in service's token response into a UserWithRoles by decoding the access token as a
 * JWT and reading named claims from it. The single method runs in a fixed order: reject a missing
 * token, parse it, require six claims, gather every role claim, then build the User and wrap it
 * with the roles and client id. The logger is the only state and records the missing-token, parse
 * and missing-claim failures before each exception leaves.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users
{
    public class UserFactory : IUserFactory
    {
        private readonly ILogger<UserFactory> _logger;
        
        public UserFactory(ILogger<UserFactory> logger)
        {
            _logger = logger;
        }

        public UserWithRoles CreateUserFromToken(TokenResponse tokenResponse)
        {
            // The null-conditional check rejects both a null response and a response whose
            // AccessToken is null.
            if (tokenResponse?.AccessToken == null)
            {
                _logger.LogError("Response from the token endpoint doesn't contain access_token");
                throw new ValidationException("Response from the token endpoint doesn't contain access_token");
            }
            
            JwtSecurityToken token;
            
            try
            {
                token = new JwtSecurityTokenHandler().ReadJwtToken(tokenResponse.AccessToken);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error occurred when parsing JWT token from a forwarded request.");
                // The bare throw rethrows the parser's own exception with its stack trace, so
                // callers see that type rather than ValidationException.
                throw;
            }
            
            // FirstOrDefault keeps only the first claim of each type, so later duplicates are
            // ignored and an absent claim yields null.
            var clientId = token.Claims.FirstOrDefault(c => c.Type == "client_id");
            var id = token.Claims.FirstOrDefault(c => c.Type == "user_id");
            var username = token.Claims.FirstOrDefault(c => c.Type == "user_name");
            var firstName = token.Claims.FirstOrDefault(c => c.Type == "first_name");
            var lastName = token.Claims.FirstOrDefault(c => c.Type == "last_name");
            var lastPasswordChangedDate = token.Claims.FirstOrDefault(c => c.Type == "last_password_changed_date");

            if (username == null || firstName == null || lastName == null || id == null || clientId == null || lastPasswordChangedDate == null)
            {
                var errorMessage =
                    "Access token from a forwarded request doesn't contain user info.";
                _logger.LogError(errorMessage);
                throw new ValidationException(errorMessage); 
            }

            // Every role claim is kept, in token order; a token with no role claims gives an empty
            // list rather than a rejection.
            var roles = token.Claims
                .Where(c => c.Type == "role")
                .Select(c => c.Value)
                .ToList();
            
            // The date must match the pattern exactly, with seven fractional digits and a trailing
            // Z (for example 2021-03-04T05:06:07.1234567Z); any other form throws FormatException,
            // which is not caught or logged here.
            var user = new User()
            {
                FirstName = firstName.Value,
                Id = id.Value,
                LastName = lastName.Value,
                UserName = username.Value,
                CachedAt = DateTimeOffset.UtcNow, 
                LastPasswordChangedDate = DateTime.ParseExact(lastPasswordChangedDate.Value, "yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture),
                IsActive = true
            };

            return new UserWithRoles()
            {
                User = user,
                Roles = roles,
                ClientId = clientId.Value
            };
        }
    }
}
