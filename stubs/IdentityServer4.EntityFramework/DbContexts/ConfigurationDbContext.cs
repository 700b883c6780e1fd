// Stand-in for IdentityServer4.EntityFramework.DbContexts.ConfigurationDbContext: the clients and the 4.x stand-alone ApiScopes.
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;

namespace IdentityServer4.EntityFramework.DbContexts
{
    public class ConfigurationDbContext : DbContext
    {
        public ConfigurationDbContext(DbContextOptions<ConfigurationDbContext> options, ConfigurationStoreOptions storeOptions)
            : base(options)
        {
        }

        public DbSet<Client> Clients { get; set; }

        public DbSet<ApiScope> ApiScopes { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Client>(client =>
            {
                client.ToTable("Clients");
                client.Property(x => x.ClientId).IsRequired();
                client.HasIndex(x => x.ClientId).IsUnique();
            });
            modelBuilder.Entity<ClientClaim>().ToTable("ClientClaims");
            modelBuilder.Entity<ClientCorsOrigin>().ToTable("ClientCorsOrigins");
            modelBuilder.Entity<ClientGrantType>().ToTable("ClientGrantTypes");
            modelBuilder.Entity<ClientIdPRestriction>().ToTable("ClientIdPRestrictions");
            modelBuilder.Entity<ClientPostLogoutRedirectUri>().ToTable("ClientPostLogoutRedirectUris");
            modelBuilder.Entity<ClientProperty>().ToTable("ClientProperties");
            modelBuilder.Entity<ClientRedirectUri>().ToTable("ClientRedirectUris");
            modelBuilder.Entity<ClientScope>().ToTable("ClientScopes");
            modelBuilder.Entity<ClientSecret>().ToTable("ClientSecrets");

            modelBuilder.Entity<ApiScope>(scope =>
            {
                scope.ToTable("ApiScopes");
                scope.Property(x => x.Name).IsRequired();
                scope.HasIndex(x => x.Name).IsUnique();
                scope.HasMany(x => x.UserClaims).WithOne(x => x.Scope).HasForeignKey(x => x.ScopeId).OnDelete(DeleteBehavior.Cascade);
            });
            modelBuilder.Entity<ApiScopeClaim>().ToTable("ApiScopeClaims");
        }
    }
}
