// Stand-in for IdentityServer4.EntityFramework.Entities.ClientIdPRestriction (table "ClientIdPRestrictions") of IdentityServer4.EntityFramework.Storage.
namespace IdentityServer4.EntityFramework.Entities
{
    public class ClientIdPRestriction
    {
        public int Id { get; set; }
        public string Provider { get; set; }
        public int ClientId { get; set; }
        public Client Client { get; set; }
    }
}
