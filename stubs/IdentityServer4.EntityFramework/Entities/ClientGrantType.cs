// Stand-in for IdentityServer4.EntityFramework.Entities.ClientGrantType (table "ClientGrantTypes") of IdentityServer4.EntityFramework.Storage.
namespace IdentityServer4.EntityFramework.Entities
{
    public class ClientGrantType
    {
        public int Id { get; set; }
        public string GrantType { get; set; }
        public int ClientId { get; set; }
        public Client Client { get; set; }
    }
}
