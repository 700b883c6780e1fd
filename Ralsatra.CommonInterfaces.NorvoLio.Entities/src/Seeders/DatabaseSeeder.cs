/*
 * Seeds identity data: identity server clients and API scopes, roles, and optionally a test
 * client, a test role and two test users. Seed may first switch the SQLite store to full
 * auto-vacuum, then stops if clients, scopes or roles are empty. The remaining steps run in a
 * fixed order because each builds on the one before: clients are saved before roles look them up
 * by ClientId, and roles exist before the first test user is added to them by name. Each step only
 * adds missing records and leaves existing ones unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Mappers;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.Models;
using ApiScope = IdentityServer4.Models.ApiScope;
using Client = IdentityServer4.EntityFramework.Entities.Client;
using Role = Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Role;
using User = Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.User;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Seeders
{
    public class DatabaseSeeder : IDatabaseSeeder
    {
        /// <summary>
        /// Refresh token lifetimes in seconds, applied to every seeded client: 3*24*60*60 = 259200
        /// and 1*24*60*60 = 86400.
        /// </summary>
        private const int DEFAULT_ABSOLUTE_REFRESH_TOKEN_LIFETIME = 3*24*60*60; //3 days
        private const int DEFAULT_SLIDING_REFRESH_TOKEN_LIFETIME = 1*24*60*60; //1 day;


        /// <summary>
        /// Test fixtures, used only when seedTestUsers is true; the public ones are visible outside
        /// this class.
        /// </summary>
        public const string TEST_CLIENT_ID = "476ED5BB-C08D-4A57-A374-90482C0287C3";
        public const string TEST_CLIENT_NAME = "Test Client";
        private const string TEST_CLIENT_SECRET = "TestClient2021";
        public const string TEST_ROLE_DESCRIPTION = "ED6788B8-C08D-709C-BC17-90482C0287C3";
        public const string TEST_ROLE_NAME = "Test role";
        public const string TEST_USER_1 = "TestUserAdmin";
        private const string TEST_USER_1_ID = "c552dd42-709c-4aef-a932-35e24b1cc418";
        public const string TEST_USER_2 = "TestUser";
        private const string TEST_USER_2_ID = "ED6788B8-6731-4A55-BC17-C69EB262167A";
        private const string TEST_USER_PASSWORD = "TestUser";

        private readonly ApplicationDbContext _applicationDbContext;
        private readonly ConfigurationDbContext _configurationDbContext;
        private readonly ILogger<DatabaseSeeder> _logger;
        private readonly RoleManager<Role> _roleManager;
        private readonly UserManager<User> _userManager;

        public DatabaseSeeder(ConfigurationDbContext configurationDbContext, ApplicationDbContext applicationDbContext,
            RoleManager<Role> roleManager, UserManager<User> userManager, ILogger<DatabaseSeeder> logger)
        {
            _configurationDbContext = configurationDbContext;
            _applicationDbContext = applicationDbContext;
            _roleManager = roleManager;
            _userManager = userManager;
            _logger = logger;
        }

        /// <summary>
        /// Each step is awaited before the next. seedTestUsers adds the test client and role and
        /// creates the test users; executeVacuum runs the auto_vacuum check first.
        /// </summary>
        public async Task Seed(ICollection<IdentityServer4.Models.Client> clients, ICollection<ApiScope> scopes,
            ICollection<SeedableRole> roles, bool seedTestUsers, bool executeVacuum)
        {
            // The vacuum step runs before the empty-input check, so it happens even when seeding
            // is then skipped.
            if (executeVacuum)
            {
                var database = _applicationDbContext.Database;

                DbConnection connection = database.GetDbConnection();
                await connection.OpenAsync();

                DbCommand checkCommand = connection.CreateCommand();
                checkCommand.CommandText = "PRAGMA auto_vacuum";
                object value = await checkCommand.ExecuteScalarAsync();

                // In SQLite, auto_vacuum 0 means NONE; switching an existing database to FULL only
                // takes effect after a VACUUM rebuilds it, hence the two commands in this order. A
                // value of 1 or 2 leaves the database as it is.
                if (value is not null && Convert.ToInt32(value) == 0)
                {
                    DbCommand setCommand = connection.CreateCommand();
                    setCommand.CommandText = "PRAGMA auto_vacuum=FULL";
                    await setCommand.ExecuteNonQueryAsync();

                    DbCommand vacuumCommand = connection.CreateCommand();
                    vacuumCommand.CommandText = "VACUUM";
                    await vacuumCommand.ExecuteNonQueryAsync();
                }

                await connection.CloseAsync();
            }

            // All three collections must be non-empty; a single empty one stops the seed with a
            // warning before anything is written.
            if (!clients.Any() || !scopes.Any() || !roles.Any())
            {
                _logger.LogWarning("Seed cannot start, data is missing");
                return;
            }

            _logger.LogInformation("Start seed database");

            // Order matters: roles resolve their client from the saved clients, and the first test
            // user is added to roles by name.
            await EnsureSeedIdentityServerClients(clients, seedTestUsers);
            await EnsureSeedIdentityServerScopes(scopes);
            await EnsureSeedRolesData(roles, seedTestUsers);
            if (seedTestUsers)
            {
                // Only the supplied roles are passed, so the first test user is not added to the
                // test role.
                await EnsureSeedUsersData(roles);
            }

            _logger.LogInformation("Finished seed database");
        }

        private async Task EnsureSeedIdentityServerClients(IEnumerable<IdentityServer4.Models.Client> clients,
            bool seedTestUsers)
        {
            _logger.LogInformation("Seed Clients");

            int added = 0;
            int skipped = 0;

            // ToList copies the sequence so the test client can be appended without changing the
            // caller's collection; the Client objects themselves are shared and are modified
            // below.
            List<IdentityServer4.Models.Client> clientsToAdd = clients.ToList();

            if (seedTestUsers)
            {
                clientsToAdd.Add(new IdentityServer4.Models.Client
                {
                    ClientId = TEST_CLIENT_ID,
                    ClientName = TEST_CLIENT_NAME,
                    ClientSecrets =
                        new List<IdentityServer4.Models.Secret> { new(TEST_CLIENT_SECRET.Sha256()) },
                    AllowedGrantTypes = new List<string> {"password", "client_credentials"},
                    AllowedScopes = new List<string> {"identity_setup", "support_package", "profile", "roles"},
                    AllowOfflineAccess = true
                });
            }

            // Loads, in one query, every persisted client whose ClientName matches a name being
            // seeded; matching is by name, not by ClientId.
            var persistedClients =
                await _configurationDbContext
                    .Clients
                    .Where(z => clientsToAdd.Select(x => x.ClientName).Contains(z.ClientName))
                    .ToListAsync();

            foreach (IdentityServer4.Models.Client client in clientsToAdd)
            {
                _logger.LogInformation("Seed Client {0}", client.ClientName);

                // Overwrites any lifetimes the caller set; for example, a client passed with 3600
                // ends up with 259200 absolute and 86400 sliding seconds.
                client.AbsoluteRefreshTokenLifetime = DEFAULT_ABSOLUTE_REFRESH_TOKEN_LIFETIME;
                client.SlidingRefreshTokenLifetime = DEFAULT_SLIDING_REFRESH_TOKEN_LIFETIME;

                Client clientEntity = client.ToEntity();

                // Clients already stored under the same name are skipped, not updated, so changed
                // settings on them are not applied.
                if (persistedClients.FirstOrDefault(z => z.ClientName == client.ClientName) == null)
                {
                    _logger.LogInformation("Adding Client {0}", clientEntity.ClientName);
                    await _configurationDbContext.Clients.AddAsync(clientEntity);
                    added++;
                }
                else
                {
                    _logger.LogInformation("Client {0} already exists, skipping", client.ClientName);
                    skipped++;
                }
            }

            // One save commits all added clients; the test client has to be stored here before
            // EnsureSeedRolesData looks it up.
            await _configurationDbContext.SaveChangesAsync();

            _logger.LogInformation("Added {0} {1}s, skipped {2}", added, nameof(Client), skipped);
        }

        private async Task EnsureSeedIdentityServerScopes(IEnumerable<ApiScope> scopes)
        {
            _logger.LogInformation("Seed ApiScopes");

            int added = 0;
            int skipped = 0;

            // Same pattern as for clients: one query for stored scopes whose Name matches, then
            // only the missing ones are added, keyed by Name.
            var persistedScopes =
                await _configurationDbContext
                    .ApiScopes
                    .Where(z => scopes.Select(x => x.Name).Contains(z.Name))
                    .ToListAsync();

            foreach (var scope in scopes)
            {
                _logger.LogInformation("Seed ApiScope {0}", scope.Name);

                var scopeEntity = scope.ToEntity();

                if (persistedScopes.FirstOrDefault(c => c.Name == scopeEntity.Name) == null)
                {
                    _logger.LogInformation("Adding ApiScope {0}", scope.Name);
                    await _configurationDbContext.ApiScopes.AddAsync(scopeEntity);
                    added++;
                }
                else
                {
                    _logger.LogInformation("ApiScope {0} already exists, skipping", scope.Name);
                    skipped++;
                }
            }

            await _configurationDbContext.SaveChangesAsync();

            _logger.LogInformation("Added {0} {1}s, skipped {2}", added, nameof(IdentityServer4.EntityFramework.Entities.ApiScope), skipped);
        }

        private async Task EnsureSeedRolesData(IEnumerable<SeedableRole> roles, bool seedTestUsers)
        {
            List<SeedableRole> rolesToAdd = roles.ToList();

            if (seedTestUsers)
            {
                rolesToAdd.Add(new SeedableRole {Name = TEST_ROLE_NAME, DisplayName = TEST_ROLE_NAME, Description = TEST_ROLE_DESCRIPTION, ClientId = TEST_CLIENT_ID});
            }

            // Distinct client identifiers of all roles, so that every referenced client entity is
            // fetched in one query.
            string[] roleClients = rolesToAdd.Select(z => z.ClientId).Distinct().ToArray();

            // Only clients already saved are found, which is why clients are seeded first.
            var clients = await _configurationDbContext.Clients.Where(c => roleClients.Any(z => z == c.ClientId))
                .ToListAsync();

            foreach (SeedableRole role in rolesToAdd)
            {
                // Roles that already exist under this name are left unchanged.
                var existingRole = await _roleManager.FindByNameAsync(role.Name);

                if (existingRole == null)
                {
                    _logger.LogInformation("Seed Role {0}", role.Name);

                    // ClientId gets the persisted client's numeric Id; First throws
                    // InvalidOperationException if no stored client has the role's ClientId, which
                    // ends the rest of the seed.
                    await _roleManager.CreateAsync(
                        new Role
                        {
                            Name = role.Name,
                            IsRequired = role.IsRequired,
                            RequireAssignedUser = role.RequireAssignedUser,
                            Description = role.Description,
                            ClientId = clients.First(c => c.ClientId == role.ClientId).Id,
                            DisplayName = role.DisplayName
                        });
                }
            }
        }

        private async Task EnsureSeedUsersData(ICollection<SeedableRole> roles)
        {
            // Test users are seeded only into an empty user store; any existing user, even an
            // unrelated one, skips both.
            bool exists = await _userManager.Users.AnyAsync();

            if (exists)
            {
                return;
            }

            // The first test user receives every supplied role; the second receives none.
            await SeedUser(TEST_USER_1, TEST_USER_1_ID, roles);
            await SeedUser(TEST_USER_2, TEST_USER_2_ID);
        }

        private async Task SeedUser(string userName, string userId,
            ICollection<SeedableRole> roles = null)
        {
            // Skips a user whose name is already taken.
            bool exists = await _userManager.Users.AnyAsync(z => z.UserName == userName);

            if (exists)
            {
                return;
            }

            _logger.LogInformation("Seed User {0}", userName);

            // Fixed Ids give the test users the same keys in every database they are seeded into.
            User user = new()
            {
                Id = userId,
                UserName = userName,
                FirstName = userName,
                LastName = "NorvoLio",
                IsEditable = true,
                IsActive = true
            };

            // Created without a password; the hash is set afterwards and saved by UpdateAsync.
            IdentityResult result = await _userManager.CreateAsync(user);

            // On failure no user exists, so the password and role steps are skipped.
            if (!result.Succeeded)
            {
                _logger.LogError("Error occurred during creating user", result.Errors?.ToArray());
                return;
            }

            // The password hash comes from the configured hasher for this user and is stored by
            // the UpdateAsync call below.
            user.LastPasswordChangedDate = DateTime.UtcNow;
            user.PasswordHash = _userManager.PasswordHasher.HashPassword(user, TEST_USER_PASSWORD);

            await _userManager.UpdateAsync(user);

            if (roles != null)
            {
                foreach (SeedableRole role in roles)
                {
                    _logger.LogInformation("Add User {0} to Role {1}", userName, role.Name);

                    // Roles are matched by name, so each one must already exist from
                    // EnsureSeedRolesData.
                    await _userManager.AddToRoleAsync(user, role.Name);
                }
            }
        }
    }
}
