using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Cryptography;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.Models;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Client = IdentityServer4.EntityFramework.Entities.Client;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients
{
    public class ClientFactory : IClientFactory
    {
        private const int ABSOLUTE_REFRESH_TOKEN_LIFETIME = 3 * 24 * 60 * 60;
        private const int SLIDING_REFRESH_TOKEN_LIFETIME = 1 * 24 * 60 * 60;
        private static readonly string[] _grantTypes = { "password", "client_credentials" };
        private static readonly string[] _scopes = { "profile", "roles", "identity_setup", "application", "support_package" };

        /// <summary>
        /// A client for the password and client-credentials grants with refresh tokens; its secret is stored
        /// hashed. Without a secret given, one is generated and put into <paramref name="addableClient"/>.
        /// </summary>
        public Client GenerateClient(AddableClient addableClient)
        {
            if (string.IsNullOrWhiteSpace(addableClient.ClientSecret))
            {
                addableClient.ClientSecret = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            }

            return Create(addableClient.ClientId, addableClient.ClientName, addableClient.ClientSecret, _scopes);
        }

        /// <summary>
        /// The client a master server issued <paramref name="tokenResponse"/> to, kept for offline log-in.
        /// </summary>
        public Client CreateClientFromToken(TokenResponse tokenResponse, string clientSecret)
        {
            if (tokenResponse?.AccessToken == null)
            {
                throw new ValidationException("Response from the token endpoint doesn't contain access_token");
            }

            var token = new JwtSecurityTokenHandler().ReadJwtToken(tokenResponse.AccessToken);
            var clientId = token.Claims.FirstOrDefault(c => c.Type == "client_id")?.Value;
            if (clientId == null)
            {
                throw new ValidationException("Access token from a forwarded request doesn't contain client_id.");
            }

            var scopes = token.Claims.Where(c => c.Type == "scope" && c.Value != "offline_access").Select(c => c.Value).ToList();
            var client = Create(clientId, clientId, clientSecret, scopes);
            client.LastAccessed = DateTime.UtcNow;
            return client;
        }

        private static Client Create(string clientId, string clientName, string secret, IEnumerable<string> scopes)
        {
            return new Client
            {
                ClientId = clientId,
                ClientName = clientName,
                ClientSecrets = new List<ClientSecret> { new() { Value = secret.Sha256() } },
                AllowedGrantTypes = _grantTypes.Select(g => new ClientGrantType { GrantType = g }).ToList(),
                AllowedScopes = scopes.Select(s => new ClientScope { Scope = s }).ToList(),
                AllowOfflineAccess = true,
                UpdateAccessTokenClaimsOnRefresh = true,
                AbsoluteRefreshTokenLifetime = ABSOLUTE_REFRESH_TOKEN_LIFETIME,
                SlidingRefreshTokenLifetime = SLIDING_REFRESH_TOKEN_LIFETIME
            };
        }
    }
}
