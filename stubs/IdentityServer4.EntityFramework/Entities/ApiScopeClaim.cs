// Stand-in for IdentityServer4.EntityFramework.Entities.ApiScopeClaim of IdentityServer4 4.x (table "ApiScopeClaims").
namespace IdentityServer4.EntityFramework.Entities
{
    public class ApiScopeClaim
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public int ScopeId { get; set; }
        public ApiScope Scope { get; set; }
    }
}
