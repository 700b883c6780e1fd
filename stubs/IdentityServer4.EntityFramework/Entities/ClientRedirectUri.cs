// Stand-in for IdentityServer4.EntityFramework.Entities.ClientRedirectUri (table "ClientRedirectUris") of IdentityServer4.EntityFramework.Storage.
namespace IdentityServer4.EntityFramework.Entities
{
    public class ClientRedirectUri
    {
        public int Id { get; set; }
        public string RedirectUri { get; set; }
        public int ClientId { get; set; }
        public Client Client { get; set; }
    }
}
