using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Services.Interfaces;
using Talbetra.Flash.Common.Logger;
using Scopes = Flash.Configuration.Constants.NorvoLio.Scopes;

namespace Flash.NorvoLio.Client.Services
{
    /// <summary>
    /// Instrument (client credentials) access tokens, cached per scope until shortly before they expire.
    /// The cache is shared by every instance, as the store is registered transient.
    /// </summary>
    public class TokenStore : ITokenStore
    {
        private static readonly TimeSpan EXPIRY_MARGIN = TimeSpan.FromSeconds(30);
        private static readonly ConcurrentDictionary<string, (string Token, DateTime ValidUntil)> _tokens = new();

        private readonly ITokenEndpointClient _tokenEndpointClient;
        private readonly ICSWLogger _logger;

        public TokenStore(ITokenEndpointClient tokenEndpointClient, ICSWLogger logger)
        {
            _tokenEndpointClient = tokenEndpointClient;
            _logger = logger;
        }

        public void ClearTokenStore() => _tokens.Clear();

        public void RemoveTokenFromCache(string scope) => _tokens.TryRemove(scope, out _);

        /// <summary>
        /// With no scope: the token for the Suite (application scope) when a JWT is asked for,
        /// else the identity set-up token.
        /// </summary>
        public Task<string> GetAccessTokenAsync(bool isJWTget = false) =>
            GetAccessTokenAsync(isJWTget ? Scopes.APPLICATION : Scopes.IDENTITY);

        public async Task<string> GetAccessTokenAsync(string scope, bool forceRefresh = false)
        {
            if (!forceRefresh && _tokens.TryGetValue(scope, out var cached) && cached.ValidUntil > DateTime.UtcNow)
            {
                return cached.Token;
            }

            var response = await _tokenEndpointClient.GetInstrumentAccessToken(scope);
            if (string.IsNullOrEmpty(response?.AccessToken))
            {
                _logger.LogWarn($"No access token received for scope {scope}.");
                _tokens.TryRemove(scope, out _);
                return null;
            }

            _tokens[scope] = (response.AccessToken, DateTime.UtcNow.AddSeconds(response.ExpiresIn) - EXPIRY_MARGIN);
            return response.AccessToken;
        }
    }
}
