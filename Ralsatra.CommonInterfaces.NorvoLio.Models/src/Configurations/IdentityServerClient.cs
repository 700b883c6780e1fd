/*
 * Configuration for one identity server client: its id, name and plain-text secret, the grant
 * types and scopes it is given, and flags for offline access and refreshing token claims.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations
{
    [ExcludeFromCodeCoverage]
    public class IdentityServerClient
    {
        public bool AllowOfflineAccess { get; set; }

        public string[] GrantTypes { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string[] Scopes { get; set; }

        public string Secret { get; set; }

        public bool UpdateAccessTokenClaimsOnRefresh { get; set; }
    }
}
