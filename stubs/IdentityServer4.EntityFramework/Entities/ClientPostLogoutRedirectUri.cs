// Stand-in for IdentityServer4.EntityFramework.Entities.ClientPostLogoutRedirectUri (table "ClientPostLogoutRedirectUris") of IdentityServer4.EntityFramework.Storage.
namespace IdentityServer4.EntityFramework.Entities
{
    public class ClientPostLogoutRedirectUri
    {
        public int Id { get; set; }
        public string PostLogoutRedirectUri { get; set; }
        public int ClientId { get; set; }
        public Client Client { get; set; }
    }
}
