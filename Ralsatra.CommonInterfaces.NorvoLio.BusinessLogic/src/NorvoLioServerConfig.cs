/*
 * Holds the fixed identity-server setup as static, immutable data: two API clients, the password
 * rules, the seedable roles, the API scopes with the user claims each carries, and user-account
 * rules. Every role is bound to the second client through its ClientId. The scope names listed on
 * the clients must match the names in Scopes for a token request to grant them. All fields are
 * initialised once, when the class is first used, and do not change afterwards.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using IdentityServer4.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic
{
    [ExcludeFromCodeCoverage]
    public static class NorvoLioServerConfig
    {
        /// <summary>
        /// Both clients allow the password and client_credentials grants and the same scopes. The
        /// second client's value is produced by ClientSecretHelper.GetUniqueSecret once, at class
        /// initialisation, and that same value is used for the rest of the process. offline_access
        /// is not in Scopes; IdentityServer4 grants refresh tokens through it when
        /// AllowOfflineAccess is true. UpdateAccessTokenClaimsOnRefresh makes a refreshed token
        /// pick up the user's current claims instead of copying the old ones.
        /// </summary>
        public static readonly ImmutableList<IdentityServerClient> Clients = new List<IdentityServerClient>
        {
            new IdentityServerClient
            {
                // The Id values are kept as strings. Any other place that refers to a client must
                // use exactly the same text, including case; the first client's Id is upper case
                // and the second's lower case.
                Id = "D6BEB12F-4B4F-452E-9FF9-D5D4F35CB69D",
                Name = "QIAcuity",
                Secret = "CLIENT_SECRET_PLACEHOLDER",
                GrantTypes = new[] {"password", "client_credentials"},
                Scopes = new[] {"profile", "roles", "identity_setup", "application", "support_package", "offline_access"},
                AllowOfflineAccess = true,
                UpdateAccessTokenClaimsOnRefresh = true
            },
            new IdentityServerClient
            {
                Id = "efabc0df-0b12-4258-9e6e-f68056b8a56b",
                Name = "NorvoLio",
                Secret = ClientSecretHelper.GetUniqueSecret(),
                GrantTypes = new[] {"password", "client_credentials"},
                Scopes = new[] {"profile", "roles", "identity_setup", "application", "support_package", "offline_access"},
                AllowOfflineAccess = true,
                UpdateAccessTokenClaimsOnRefresh = true
            }
        }.ToImmutableList();

        /// <summary>
        /// Every flag must hold at once for a password to be accepted. For example, "Abcdef1!" has
        /// eight characters with an upper-case letter, a lower-case letter, a digit and a symbol,
        /// so it passes. "abcdef1!" fails for lacking an upper-case letter, and "Abc1!" fails for
        /// being shorter than eight characters.
        /// </summary>
        public static readonly IdentityServerPasswordConfiguration PasswordConfiguration = new()
        {
            RequiredLength = 8,
            RequiredUniqueChars = 1,
            RequireNonAlphanumeric = true,
            RequireLowercase = true,
            RequireUppercase = true,
            RequireDigit = true
        };

        /// <summary>
        /// The roles are seed data. Each has a Name used as its key, a DisplayName and Description
        /// for display, and IsRequired set to true. The first fifteen also set RequireAssignedUser
        /// to true. The two PREVENT roles at the end do not set it, so they keep whatever default
        /// SeedableRole gives that property.
        /// </summary>
        public static readonly ImmutableList<SeedableRole> Roles = new List<SeedableRole>()
        {
            new()
            {
                // Every role's ClientId equals the Id of the second entry in Clients. If that
                // client's Id is changed, every ClientId here must be changed to match, or the
                // roles no longer refer to it.
                Name = "GLOBAL_CLIENTS_READ",
                DisplayName = "Clients read",
                Description = "Allows to get clients.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_CLIENTS_MANAGE",
                DisplayName = "Clients manage",
                Description = "Allows to create new clients and defined their secrets.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_USERS_READ",
                DisplayName = "Users read",
                Description = "Allows to get users.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_USERS_MANAGE",
                DisplayName = "Users manage",
                Description = "Allows to create and modify users, assign and unassign roles and role's groups to them.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_USERS_ACTIVATION",
                DisplayName = "Users activation",
                Description = "Allows to activate and deactivate users.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_USERS_DELETE",
                DisplayName = "Users delete",
                Description = "Allows to delete users.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_ROLES_READ",
                DisplayName = "Roles read",
                Description = "Allows to get roles.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_ROLES_MANAGE",
                DisplayName = "Roles manage",
                Description = "Allows to create roles.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_ROLES_DELETE",
                DisplayName = "Roles delete",
                Description = "Allows to delete roles.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_ROLE_GROUPS_READ",
                DisplayName = "Role's groups read",
                Description = "Allows to get role's groups.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_ROLE_GROUPS_MANAGE",
                DisplayName = "Role's groups manage",
                Description = "Allows to create and modify role's groups, assign and unassign roles to them.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_ROLE_GROUPS_DELETE",
                DisplayName = "Role's groups delete",
                Description = "Allows to delete role's groups.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_SETTINGS_MANAGE",
                DisplayName = "Settings manage",
                Description = "Allows to get and modify settings.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_LOGS_READ",
                DisplayName = "Logs read",
                Description = "Allows to get logs.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_LOGS_POLICIES_MANAGE",
                DisplayName = "Log's policies manage",
                Description = "Allows to get and modify log's policies.",
                IsRequired = true,
                RequireAssignedUser = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_PREVENT_USER_LOCK_OUT",
                DisplayName = "Prevent user lock out",
                Description = "Prevent user lock out",
                IsRequired = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            },
            new()
            {
                Name = "GLOBAL_PREVENT_USER_PASSWORD_EXPIRATION",
                DisplayName = "Prevent user's password expiration",
                Description = "Prevent user's password expiration.",
                IsRequired = true,
                ClientId = "efabc0df-0b12-4258-9e6e-f68056b8a56b"
            }
        }.ToImmutableList();

        /// <summary>
        /// Each ApiScope takes a name, a display name, and the user claim types IdentityServer4
        /// adds to the access token when that scope is granted. The first three carry no user
        /// claims, so they only authorise access. "name" and "must_change_password" appear under
        /// both profile and roles, so a token granted either scope carries them. The long URIs are
        /// the standard WS-Federation claim type names for name and role.
        /// </summary>
        public static readonly ImmutableList<ApiScope> Scopes = new List<ApiScope>
        {
            new ApiScope("identity_setup", "NorvoLio Setup", new List<string>()),
            new ApiScope("support_package", "Support package", new List<string>()),
            new ApiScope("application", "Communication between applications", new List<string>()),
            new ApiScope("profile", "User Profile", new[]
            {
                "name",
                "must_change_password",
                "first_name",
                "last_name",
                "user_id",
                "user_name",
                "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name",
                
            }),
            new ApiScope("roles", "User Roles", new[]
            {
                "name",
                "role",
                "http://schemas.microsoft.com/ws/2008/06/identity/claims/role",
                "role_group",
                "must_change_password"
            })
        }.ToImmutableList();

        /// <summary>
        /// RequireUniqueEmail set to false lets several users share one e-mail address.
        /// </summary>
        public static readonly IdentityServerUserConfiguration UserConfiguration = new IdentityServerUserConfiguration
        {
            AllowedUserNameCharacters = string.Empty,
            RequireUniqueEmail = false
        };
    }
}
