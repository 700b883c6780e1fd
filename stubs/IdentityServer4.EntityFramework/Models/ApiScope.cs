// Stand-in for IdentityServer4.Models.ApiScope of IdentityServer4 4.x (3.0.0, the version served, nests scopes in ApiResource).
using System.Collections.Generic;
using System.Linq;

namespace IdentityServer4.Models
{
    public class ApiScope
    {
        public ApiScope()
        {
        }

        public ApiScope(string name) : this(name, name, null)
        {
        }

        public ApiScope(string name, string displayName) : this(name, displayName, null)
        {
        }

        public ApiScope(string name, string displayName, IEnumerable<string> userClaims)
        {
            Name = name;
            DisplayName = displayName;
            if (userClaims != null)
            {
                UserClaims = userClaims.ToList();
            }
        }

        public bool Enabled { get; set; } = true;

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool Required { get; set; }

        public bool Emphasize { get; set; }

        public bool ShowInDiscoveryDocument { get; set; } = true;

        public ICollection<string> UserClaims { get; set; } = new HashSet<string>();
    }
}
