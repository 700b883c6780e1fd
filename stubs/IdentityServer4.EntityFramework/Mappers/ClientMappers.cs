// Stand-in for IdentityServer4.EntityFramework.Mappers.ClientMappers (AutoMapper there; written by hand here).
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using IdentityServer4.Models;
using Entities = IdentityServer4.EntityFramework.Entities;

namespace IdentityServer4.EntityFramework.Mappers
{
    public static class ClientMappers
    {
        public static Client ToModel(this Entities.Client entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new Client
            {
                Enabled = entity.Enabled,
                ClientId = entity.ClientId,
                ProtocolType = entity.ProtocolType,
                ClientSecrets = (entity.ClientSecrets ?? new List<Entities.ClientSecret>())
                    .Select(s => new Secret(s.Value, s.Description, s.Expiration) { Type = s.Type }).ToList(),
                RequireClientSecret = entity.RequireClientSecret,
                ClientName = entity.ClientName,
                Description = entity.Description,
                RequireConsent = entity.RequireConsent,
                AllowedGrantTypes = (entity.AllowedGrantTypes ?? new List<Entities.ClientGrantType>()).Select(g => g.GrantType).ToList(),
                RedirectUris = (entity.RedirectUris ?? new List<Entities.ClientRedirectUri>()).Select(r => r.RedirectUri).ToList(),
                PostLogoutRedirectUris = (entity.PostLogoutRedirectUris ?? new List<Entities.ClientPostLogoutRedirectUri>()).Select(r => r.PostLogoutRedirectUri).ToList(),
                AllowOfflineAccess = entity.AllowOfflineAccess,
                AllowedScopes = (entity.AllowedScopes ?? new List<Entities.ClientScope>()).Select(s => s.Scope).ToList(),
                IdentityTokenLifetime = entity.IdentityTokenLifetime,
                AccessTokenLifetime = entity.AccessTokenLifetime,
                AuthorizationCodeLifetime = entity.AuthorizationCodeLifetime,
                AbsoluteRefreshTokenLifetime = entity.AbsoluteRefreshTokenLifetime,
                SlidingRefreshTokenLifetime = entity.SlidingRefreshTokenLifetime,
                RefreshTokenUsage = (TokenUsage)entity.RefreshTokenUsage,
                UpdateAccessTokenClaimsOnRefresh = entity.UpdateAccessTokenClaimsOnRefresh,
                RefreshTokenExpiration = (TokenExpiration)entity.RefreshTokenExpiration,
                AccessTokenType = (AccessTokenType)entity.AccessTokenType,
                IdentityProviderRestrictions = (entity.IdentityProviderRestrictions ?? new List<Entities.ClientIdPRestriction>()).Select(r => r.Provider).ToList(),
                Claims = (entity.Claims ?? new List<Entities.ClientClaim>()).Select(c => new Claim(c.Type, c.Value)).ToList(),
                AlwaysSendClientClaims = entity.AlwaysSendClientClaims,
                ClientClaimsPrefix = entity.ClientClaimsPrefix,
                AllowedCorsOrigins = (entity.AllowedCorsOrigins ?? new List<Entities.ClientCorsOrigin>()).Select(o => o.Origin).ToList(),
                Properties = (entity.Properties ?? new List<Entities.ClientProperty>()).ToDictionary(p => p.Key, p => p.Value)
            };
        }

        public static Entities.Client ToEntity(this Client model)
        {
            if (model == null)
            {
                return null;
            }

            return new Entities.Client
            {
                Enabled = model.Enabled,
                ClientId = model.ClientId,
                ProtocolType = model.ProtocolType,
                ClientSecrets = model.ClientSecrets.Select(s => new Entities.ClientSecret
                    { Value = s.Value, Description = s.Description, Expiration = s.Expiration, Type = s.Type }).ToList(),
                RequireClientSecret = model.RequireClientSecret,
                ClientName = model.ClientName,
                Description = model.Description,
                RequireConsent = model.RequireConsent,
                AllowedGrantTypes = model.AllowedGrantTypes.Select(g => new Entities.ClientGrantType { GrantType = g }).ToList(),
                RedirectUris = model.RedirectUris.Select(r => new Entities.ClientRedirectUri { RedirectUri = r }).ToList(),
                PostLogoutRedirectUris = model.PostLogoutRedirectUris.Select(r => new Entities.ClientPostLogoutRedirectUri { PostLogoutRedirectUri = r }).ToList(),
                AllowOfflineAccess = model.AllowOfflineAccess,
                AllowedScopes = model.AllowedScopes.Select(s => new Entities.ClientScope { Scope = s }).ToList(),
                IdentityTokenLifetime = model.IdentityTokenLifetime,
                AccessTokenLifetime = model.AccessTokenLifetime,
                AuthorizationCodeLifetime = model.AuthorizationCodeLifetime,
                AbsoluteRefreshTokenLifetime = model.AbsoluteRefreshTokenLifetime,
                SlidingRefreshTokenLifetime = model.SlidingRefreshTokenLifetime,
                RefreshTokenUsage = (int)model.RefreshTokenUsage,
                UpdateAccessTokenClaimsOnRefresh = model.UpdateAccessTokenClaimsOnRefresh,
                RefreshTokenExpiration = (int)model.RefreshTokenExpiration,
                AccessTokenType = (int)model.AccessTokenType,
                IdentityProviderRestrictions = model.IdentityProviderRestrictions.Select(p => new Entities.ClientIdPRestriction { Provider = p }).ToList(),
                Claims = model.Claims.Select(c => new Entities.ClientClaim { Type = c.Type, Value = c.Value }).ToList(),
                AlwaysSendClientClaims = model.AlwaysSendClientClaims,
                ClientClaimsPrefix = model.ClientClaimsPrefix,
                AllowedCorsOrigins = model.AllowedCorsOrigins.Select(o => new Entities.ClientCorsOrigin { Origin = o }).ToList(),
                Properties = model.Properties.Select(p => new Entities.ClientProperty { Key = p.Key, Value = p.Value }).ToList()
            };
        }
    }
}
