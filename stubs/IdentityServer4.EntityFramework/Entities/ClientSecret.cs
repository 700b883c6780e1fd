// Stand-in for IdentityServer4.EntityFramework.Entities.ClientSecret (table "ClientSecrets") of IdentityServer4.EntityFramework.Storage.
using System;

namespace IdentityServer4.EntityFramework.Entities
{
    public class ClientSecret
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public DateTime? Expiration { get; set; }
        public string Type { get; set; } = "SharedSecret";
        public DateTime Created { get; set; } = DateTime.UtcNow;
        public int ClientId { get; set; }
        public Client Client { get; set; }
    }
}
