// Stand-in for IdentityServer4.EntityFramework.Entities.ClientCorsOrigin (table "ClientCorsOrigins") of IdentityServer4.EntityFramework.Storage.
namespace IdentityServer4.EntityFramework.Entities
{
    public class ClientCorsOrigin
    {
        public int Id { get; set; }
        public string Origin { get; set; }
        public int ClientId { get; set; }
        public Client Client { get; set; }
    }
}
