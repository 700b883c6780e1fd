// Stand-in for IdentityServer4.EntityFramework.Stores.ClientStore: clients read from the ConfigurationDbContext.
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Mappers;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace IdentityServer4.EntityFramework.Stores
{
    public class ClientStore : IClientStore
    {
        private readonly ConfigurationDbContext _context;
        private readonly ILogger<ClientStore> _logger;

        public ClientStore(ConfigurationDbContext context, ILogger<ClientStore> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<Client> FindClientByIdAsync(string clientId)
        {
            var client = await _context.Clients
                .Include(x => x.AllowedGrantTypes)
                .Include(x => x.RedirectUris)
                .Include(x => x.PostLogoutRedirectUris)
                .Include(x => x.AllowedScopes)
                .Include(x => x.ClientSecrets)
                .Include(x => x.Claims)
                .Include(x => x.IdentityProviderRestrictions)
                .Include(x => x.AllowedCorsOrigins)
                .Include(x => x.Properties)
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.ClientId == clientId);

            _logger.LogDebug("{clientId} found in database: {clientIdFound}", clientId, client != null);

            return client.ToModel();
        }
    }
}
