// Stand-in for IdentityServer4.EntityFramework.Entities.PersistedGrant (table "PersistedGrants") of IdentityServer4.EntityFramework.Storage.
using System;

namespace IdentityServer4.EntityFramework.Entities
{
    public class PersistedGrant
    {
        public string Key { get; set; }
        public string Type { get; set; }
        public string SubjectId { get; set; }
        public string ClientId { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime? Expiration { get; set; }
        public string Data { get; set; }
    }
}
