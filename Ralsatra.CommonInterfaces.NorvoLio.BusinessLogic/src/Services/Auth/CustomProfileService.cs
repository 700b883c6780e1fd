using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Microsoft.EntityFrameworkCore;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth
{
    /// <summary>
    /// Claims of a user token: name and must_change_password; with scope profile the user's names, id and
    /// last password change; with scope roles the roles (direct and through role groups) of the token's client
    /// or of no client, and the client's role groups. Issued as they are, not filtered by the scopes' claim lists.
    /// </summary>
    public class CustomProfileService : IProfileService
    {
        private readonly ApplicationDbContext _context;

        public CustomProfileService(ApplicationDbContext context)
        {
            _context = context;
        }

        public async Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            var userId = context.Subject.GetSubjectId();
            var clientId = context.Client.ClientId;
            var user = await _context.Users
                .Include(u => u.UserRoles).ThenInclude(ur => ur.Role).ThenInclude(r => r.Client)
                .Include(u => u.RoleGroups).ThenInclude(urg => urg.RoleGroup).ThenInclude(rg => rg.Client)
                .Include(u => u.RoleGroups).ThenInclude(urg => urg.RoleGroup).ThenInclude(rg => rg.Roles).ThenInclude(rrg => rrg.Role).ThenInclude(r => r.Client)
                .AsSplitQuery()
                .FirstOrDefaultAsync(u => u.Id == userId);
            if (user == null)
            {
                return;
            }

            var claims = new List<Claim> { new("name", user.UserName) };
            if (user.MustChangePassword && user.IsPasswordChangeForced)
            {
                claims.Add(new Claim("must_change_password", string.Empty));
            }

            var scopes = context.RequestedResources.ToScopeNames().ToList();
            if (scopes.Contains("profile"))
            {
                claims.Add(new Claim("user_id", user.Id));
                claims.Add(new Claim("user_name", user.UserName));
                claims.Add(new Claim(ClaimTypes.Name, user.UserName));
                claims.Add(new Claim("first_name", user.FirstName ?? string.Empty));
                claims.Add(new Claim("last_name", user.LastName ?? string.Empty));
                claims.Add(new Claim("last_password_changed_date",
                    user.LastPasswordChangedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture)));
            }

            if (scopes.Contains("roles"))
            {
                var groups = user.RoleGroups.Select(urg => urg.RoleGroup)
                    .Where(rg => rg.Client == null || rg.Client.ClientId == clientId).ToList();
                var roles = user.UserRoles.Select(ur => ur.Role)
                    .Concat(groups.SelectMany(rg => rg.Roles.Select(rrg => rrg.Role)))
                    .Where(r => r.Client == null || r.Client.ClientId == clientId)
                    .Select(r => r.Name)
                    .Distinct();

                foreach (var role in roles)
                {
                    claims.Add(new Claim("role", role));
                    claims.Add(new Claim(ClaimTypes.Role, role));
                }

                claims.AddRange(groups.Select(rg => new Claim("role_group", rg.Name)));
            }

            context.IssuedClaims.AddRange(claims);
        }

        public async Task IsActiveAsync(IsActiveContext context)
        {
            var userId = context.Subject.GetSubjectId();
            context.IsActive = await _context.Users.AnyAsync(u => u.Id == userId && u.IsActive && !u.IsDeleted);
        }
    }
}
