using System;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Entities;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    /// <summary>
    /// Keeps the users and clients a master server logged in, so that they can log in here while the master
    /// is away; cached ones older than the users-cache days are deleted.
    /// </summary>
    public class ProxyUserClientService : IProxyUserClientService
    {
        private readonly UserManager<User> _userManager;
        private readonly RoleManager<Role> _roleManager;
        private readonly ConfigurationDbContext _configurationDbContext;
        private readonly ILogger<ProxyUserClientService> _logger;

        public ProxyUserClientService(UserManager<User> userManager, RoleManager<Role> roleManager,
            ConfigurationDbContext configurationDbContext, ILogger<ProxyUserClientService> logger)
        {
            _userManager = userManager;
            _roleManager = roleManager;
            _configurationDbContext = configurationDbContext;
            _logger = logger;
        }

        public async Task AddUser(string clientId, UserWithRoles userWithRoles, string password)
        {
            var cached = userWithRoles.User;
            _logger.LogInformation($"Caching user '{cached.UserName}' of the master");

            var user = await _userManager.FindByIdAsync(cached.Id);
            if (user == null)
            {
                user = cached;
                user.PasswordHash = _userManager.PasswordHasher.HashPassword(user, password);
                await _userManager.CreateAsync(user);
            }
            else
            {
                user.UserName = cached.UserName;
                user.FirstName = cached.FirstName;
                user.LastName = cached.LastName;
                user.LastPasswordChangedDate = cached.LastPasswordChangedDate;
                user.IsActive = true;
                user.CachedAt = cached.CachedAt;
                user.PasswordHash = _userManager.PasswordHasher.HashPassword(user, password);
                await _userManager.UpdateAsync(user);
            }

            var client = await _configurationDbContext.Clients.FirstOrDefaultAsync(c => c.ClientId == (userWithRoles.ClientId ?? clientId));
            foreach (var roleName in userWithRoles.Roles ?? Array.Empty<string>())
            {
                if (client != null && await _roleManager.FindByNameAsync(roleName) == null)
                {
                    await _roleManager.CreateAsync(new Role { Name = roleName, DisplayName = roleName, ClientId = client.Id });
                }

                if (await _roleManager.RoleExistsAsync(roleName) && !await _userManager.IsInRoleAsync(user, roleName))
                {
                    await _userManager.AddToRoleAsync(user, roleName);
                }
            }
        }

        public async Task DeleteOutdatedUsers(int usersCacheDaysToLive)
        {
            var limit = DateTimeOffset.UtcNow.AddDays(-usersCacheDaysToLive);
            var outdated = _userManager.Users.Where(u => u.CachedAt != null).AsEnumerable().Where(u => u.CachedAt < limit).ToList();
            foreach (var user in outdated)
            {
                _logger.LogInformation($"Deleting cached user '{user.UserName}'");
                await _userManager.DeleteAsync(user);
            }
        }

        public async Task AddClient(Client client)
        {
            var existing = await _configurationDbContext.Clients.Include(c => c.ClientSecrets)
                .FirstOrDefaultAsync(c => c.ClientId == client.ClientId);
            if (existing == null)
            {
                _logger.LogInformation($"Caching client '{client.ClientId}' of the master");
                _configurationDbContext.Clients.Add(client);
            }
            else if (existing.LastAccessed != null)
            {
                existing.LastAccessed = DateTime.UtcNow;
                existing.ClientSecrets = client.ClientSecrets;
            }

            await _configurationDbContext.SaveChangesAsync();
        }

        public async Task DeleteOutdatedClients(int clientsCacheDaysToLive)
        {
            var limit = DateTime.UtcNow.AddDays(-clientsCacheDaysToLive);
            var outdated = await _configurationDbContext.Clients.Where(c => c.LastAccessed != null && c.LastAccessed < limit).ToListAsync();
            _configurationDbContext.Clients.RemoveRange(outdated);
            await _configurationDbContext.SaveChangesAsync();
        }
    }
}
