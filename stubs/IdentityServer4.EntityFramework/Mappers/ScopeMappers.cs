// Stand-in for IdentityServer4.EntityFramework.Mappers.ScopeMappers of IdentityServer4 4.x (written by hand).
using System.Linq;
using IdentityServer4.Models;
using Entities = IdentityServer4.EntityFramework.Entities;

namespace IdentityServer4.EntityFramework.Mappers
{
    public static class ScopeMappers
    {
        public static Entities.ApiScope ToEntity(this ApiScope model)
        {
            if (model == null)
            {
                return null;
            }

            return new Entities.ApiScope
            {
                Enabled = model.Enabled,
                Name = model.Name,
                DisplayName = model.DisplayName,
                Description = model.Description,
                Required = model.Required,
                Emphasize = model.Emphasize,
                ShowInDiscoveryDocument = model.ShowInDiscoveryDocument,
                UserClaims = model.UserClaims.Select(c => new Entities.ApiScopeClaim { Type = c }).ToList()
            };
        }
    }
}
