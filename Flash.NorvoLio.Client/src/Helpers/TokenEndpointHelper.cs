using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Helpers.Interfaces;
using Flash.NorvoLio.Client.Permissions;

namespace Flash.NorvoLio.Client.Helpers
{
    /// <summary>
    /// Reads a token endpoint reply. A refused password grant carries error "invalid_grant" and the
    /// server's code as error_description: E01 wrong credentials, E02 deactivated or deleted,
    /// E03 password expired, E04 locked out (with lockedUntil).
    /// </summary>
    public class TokenEndpointHelper : ITokenEndpointHelper
    {
        private const string INVALID_GRANT = "invalid_grant";

        public AccessDeniedResult<TokenResponse> CreateAccessDeniedResult(ResultType result)
        {
            return new AccessDeniedResult<TokenResponse>(result, new IdentityError
            {
                Error = result.ToString(),
                ErrorDescription = result.ToString()
            });
        }

        public bool CredentialsAreInvalid(NorvoLioApiResponse<TokenResponse> tokenResponse) => HasGrantError(tokenResponse, "E01");

        public bool UserIsDeactivated(NorvoLioApiResponse<TokenResponse> tokenResponse) => HasGrantError(tokenResponse, "E02");

        public bool UserPasswordExpired(NorvoLioApiResponse<TokenResponse> tokenResponse) => HasGrantError(tokenResponse, "E03");

        public bool UserIsLocked(NorvoLioApiResponse<TokenResponse> tokenResponse) => HasGrantError(tokenResponse, "E04");

        public LockDuration GetLockDuration(NorvoLioApiResponse<TokenResponse> tokenResponse)
        {
            var lockedUntil = tokenResponse?.Error?.LockedUntil;
            return new LockDuration
            {
                LockedUntil = DateTime.TryParse(lockedUntil, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var until)
                    ? until
                    : null
            };
        }

        public bool HasLoginPermission(NorvoLioApiResponse<TokenResponse> tokenResponse)
        {
            var accessToken = tokenResponse?.Data?.AccessToken;
            if (string.IsNullOrEmpty(accessToken))
            {
                return false;
            }

            var jwt = new JwtSecurityTokenHandler().ReadJwtToken(accessToken);
            return jwt.Claims.Any(c => c.Type == "role"
                && (c.Value == nameof(NorvoLioPermission.CSW_USER_LOGIN) || c.Value == nameof(NorvoLioPermission.CswLogin)));
        }

        public bool HasScope(NorvoLioApiResponse<TokenResponse> tokenResponse, params string[] scopes)
        {
            var granted = (tokenResponse?.Data?.Scope ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return scopes.SelectMany(s => s.Split(' ', StringSplitOptions.RemoveEmptyEntries)).All(granted.Contains);
        }

        private static bool HasGrantError(NorvoLioApiResponse<TokenResponse> tokenResponse, string code) =>
            tokenResponse?.Error?.ErrorType == INVALID_GRANT && tokenResponse.Error.ErrorDescription == code;
    }
}
