/*
 * Builds the claims issued for a user from the requested scopes. A name claim is added whenever a
 * user is given, the profile scope adds profile details, and the roles scope adds role and
 * role-group names limited to the requesting client. Role data comes from the injected role and
 * role-group services.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth
{
    public class ClaimsProvider : IClaimsProvider
    {
        private readonly IRoleGroupService _roleGroupService;
        private readonly IRoleService _roleService;

        public ClaimsProvider(
            IRoleService roleService,
            IRoleGroupService roleGroupService)
        {
            _roleService = roleService;
            _roleGroupService = roleGroupService;
        }

        public async Task<IEnumerable<Claim>> GetClaims(IEnumerable<string> requestedScopes, string clientId,
            NorvoLioUserIdentity user)
        {
            var claims = new List<Claim>();
            if (user != null)
            {
                claims.Add(new Claim("name", user.UserName));
                // This marker claim has an empty value and is added only when both flags are set.
                if (user.MustChangePassword && user.IsPasswordChangeForced)
                {
                    claims.Add(new Claim("must_change_password", string.Empty));
                }
            }

            // The scopes are materialized once so both Contains checks use the same list; a null
            // scope list throws here.
            var basicScopes = requestedScopes.ToList();
            if (basicScopes.Contains("profile"))
            {
                if (user != null)
                {
                    claims.Add(new Claim("user_id", user.Id));
                    claims.Add(new Claim("user_name", user.UserName));
                    claims.Add(new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", user.UserName));
                    claims.Add(new Claim("first_name", user.FirstName));
                    claims.Add(new Claim("last_name", user.LastName));
                }
            }

            if (basicScopes.Contains("roles"))
            {
                if (user != null)
                {
                    // Roles with no client apply to every client, and other roles apply only to
                    // the matching client. For example, role A (no client) and role B (client x)
                    // both match for clientId x, but only A matches for clientId y.
                    var userRoles =
                        (await _roleService.GetUserRoles(user.Id)).Where(ur =>
                            ur.ClientId == null || ur.ClientId == clientId);

                    foreach (var role in userRoles)
                    {
                        // Each role name is emitted under both the short and the standard role
                        // claim type, so every matching role yields two claims.
                        claims.Add(new Claim("role", role.Name));
                        claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", role.Name));
                    }

                    // The same client filter used for roles is applied to the groups that the
                    // service returns for this client and user.
                    var userRoleGroups = (await _roleGroupService.GetUserRoleGroups(clientId, user.Id)).Where(urg =>
                        urg.Client.ClientId == null || urg.Client.ClientId == clientId);

                    foreach (var userRoleGroup in userRoleGroups)
                    {
                        claims.Add(new Claim("role_group", userRoleGroup.Name));
                    }
                }
            }

            return claims;
        }
    }
}
