// Stand-in for IdentityServer4.EntityFramework.Stores.ResourceStore: serves the stored 4.x-style ApiScopes to the
// IdentityServer4 3.x engine, one ApiResource per scope (no identity resources are stored).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.EntityFrameworkCore;
using Entities = IdentityServer4.EntityFramework.Entities;

namespace IdentityServer4.EntityFramework.Stores
{
    public class ResourceStore : IResourceStore
    {
        private readonly ConfigurationDbContext _context;

        public ResourceStore(ConfigurationDbContext context)
        {
            _context = context;
        }

        public Task<IEnumerable<IdentityResource>> FindIdentityResourcesByScopeAsync(IEnumerable<string> scopeNames)
        {
            return Task.FromResult(Enumerable.Empty<IdentityResource>());
        }

        public async Task<IEnumerable<ApiResource>> FindApiResourcesByScopeAsync(IEnumerable<string> scopeNames)
        {
            var names = scopeNames.ToList();
            return (await Scopes().Where(s => names.Contains(s.Name)).ToListAsync()).Select(ToResource).ToList();
        }

        public async Task<ApiResource> FindApiResourceAsync(string name)
        {
            var scope = await Scopes().FirstOrDefaultAsync(s => s.Name == name);
            return scope == null ? null : ToResource(scope);
        }

        public async Task<Resources> GetAllResourcesAsync()
        {
            var apis = (await Scopes().ToListAsync()).Select(ToResource).ToList();
            return new Resources(Enumerable.Empty<IdentityResource>(), apis);
        }

        private IQueryable<Entities.ApiScope> Scopes()
        {
            return _context.ApiScopes.Include(s => s.UserClaims).AsNoTracking();
        }

        private static ApiResource ToResource(Entities.ApiScope scope)
        {
            var claims = (scope.UserClaims ?? new List<Entities.ApiScopeClaim>()).Select(c => c.Type).ToList();
            return new ApiResource
            {
                Name = scope.Name,
                DisplayName = scope.DisplayName,
                Description = scope.Description,
                Enabled = scope.Enabled,
                UserClaims = claims,
                Scopes = new List<Scope>
                {
                    new Scope(scope.Name, scope.DisplayName, claims)
                    {
                        Description = scope.Description,
                        Required = scope.Required,
                        Emphasize = scope.Emphasize,
                        ShowInDiscoveryDocument = scope.ShowInDiscoveryDocument
                    }
                }
            };
        }
    }
}
