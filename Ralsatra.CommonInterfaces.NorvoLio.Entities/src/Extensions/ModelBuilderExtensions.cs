/*
 * Configures the Entity Framework Core model for the identity store: table names, composite keys
 * for the two role-group join entities, relationships, unique indexes and required columns. Each
 * method only registers configuration on the ModelBuilder it extends, so all of them must run
 * while the model is being built. The required and unique settings cover the same columns, so
 * client ids, role names, user names and setting keys must be both present and distinct.
 */
using System.Diagnostics.CodeAnalysis;
using IdentityServer4.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Extensions
{
    [ExcludeFromCodeCoverage]
    internal static class ModelBuilderExtensions
    {
        public static void SetTableNames(this ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Client>().ToTable("Clients");
            modelBuilder.Entity<ClientClaim>().ToTable("ClientClaims");
            modelBuilder.Entity<ClientCorsOrigin>().ToTable("ClientCorsOrigins");
            modelBuilder.Entity<ClientGrantType>().ToTable("ClientGrantTypes");
            modelBuilder.Entity<ClientIdPRestriction>().ToTable("ClientIdPRestrictions");
            modelBuilder.Entity<ClientPostLogoutRedirectUri>().ToTable("ClientPostLogoutRedirectUris");
            modelBuilder.Entity<ClientProperty>().ToTable("ClientProperties");
            modelBuilder.Entity<ClientRedirectUri>().ToTable("ClientRedirectUris");
            modelBuilder.Entity<ClientScope>().ToTable("ClientScopes");
            modelBuilder.Entity<ClientSecret>().ToTable("ClientSecrets");

            // The user, role and user-role entities keep the ASP.NET Core Identity default table
            // names.
            modelBuilder.Entity<Role>().ToTable("AspNetRoles");
            modelBuilder.Entity<UserRole>().ToTable("AspNetUserRoles");
            modelBuilder.Entity<User>().ToTable("AspNetUsers");

            // The role-group join entities get their own tables, and SetKeys gives them their
            // keys.
            modelBuilder.Entity<RoleRoleGroup>().ToTable("RoleGroupsAspNetRoles");
            modelBuilder.Entity<UserRoleGroup>().ToTable("RoleGroupsAspNetUsers");
            // Logs is mapped for queries but left out of migrations, so migrations never create or
            // alter it and the table has to exist by other means.
            modelBuilder.Entity<Log>().ToTable("Logs", t => t.ExcludeFromMigrations());
        }

        public static void SetKeys(this ModelBuilder modelBuilder)
        {
            // The composite key (RoleGroupsId, RolesId) lets a role be linked to a given group
            // only once, and the join entity needs no id column of its own.
            modelBuilder.Entity<RoleRoleGroup>().HasKey(z => new
            {
                z.RoleGroupsId,
                z.RolesId
            });

            modelBuilder.Entity<UserRoleGroup>().HasKey(z => new
            {
                z.RoleGroupsId,
                z.UsersId
            });
        }

        public static void SetRelations(this ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<RoleGroup>()
                .HasMany(x => x.Users)
                .WithOne(x => x.RoleGroup)
                .HasForeignKey(z => z.RoleGroupsId);

            modelBuilder.Entity<RoleGroup>()
                .HasMany(x => x.Roles)
                .WithOne(x => x.RoleGroup)
                .HasForeignKey(z => z.RoleGroupsId);

            // A role group points at a client through ClientId, and WithMany() with no argument
            // adds no collection on Client.
            modelBuilder.Entity<RoleGroup>()
                .HasOne<Client>(x => x.Client)
                .WithMany()
                .HasForeignKey(z => z.ClientId);

            // IsRequired makes UserId non-optional, so a user-role row cannot exist without its
            // user. EF Core's default delete behaviour for required relationships is cascade.
            modelBuilder.Entity<User>()
                .HasMany(e => e.UserRoles)
                .WithOne(e => e.User)
                .HasForeignKey(ur => ur.UserId)
                .IsRequired();

            // UserRoleGroup is configured from both ends, here and under RoleGroup above, and
            // together these form the user to role group many-to-many through an explicit join
            // entity.
            modelBuilder.Entity<User>()
                .HasMany(e => e.RoleGroups)
                .WithOne(e => e.User)
                .HasForeignKey(ur => ur.UsersId)
                .IsRequired();

            modelBuilder.Entity<Role>()
                .HasMany(e => e.UserRoles)
                .WithOne(e => e.Role)
                .HasForeignKey(ur => ur.RoleId)
                .IsRequired();

            modelBuilder.Entity<Role>()
                .HasMany(e => e.RoleGroups)
                .WithOne(e => e.Role)
                .HasForeignKey(ur => ur.RolesId)
                .IsRequired();
        }

        public static void SetIndexes(this ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Client>()
                .HasIndex(z => z.ClientId)
                .IsUnique();

            modelBuilder.Entity<Role>()
                .HasIndex(z => z.Name)
                .IsUnique();

            // Uniqueness spans name and client: two clients may each have a group called Admins,
            // but one client cannot have two groups with that name.
            modelBuilder.Entity<RoleGroup>()
                .HasIndex(z => new
                {
                    z.Name,
                    z.ClientId
                })
                .IsUnique();

            modelBuilder.Entity<Setting>()
                .HasIndex(z => z.Key)
                .IsUnique();

            modelBuilder.Entity<User>()
                .HasIndex(z => z.UserName)
                .IsUnique();
        }

        public static void SetRequired(this ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Client>()
                .Property(z => z.ClientId)
                .IsRequired();

            modelBuilder.Entity<RoleGroup>()
                .Property(z => z.Name)
                .IsRequired();

            modelBuilder.Entity<Setting>()
                .Property(z => z.Key)
                .IsRequired();

            modelBuilder.Entity<User>()
                .Property(z => z.UserName)
                .IsRequired();

            modelBuilder.Entity<Role>()
                .Property(z => z.Name)
                .IsRequired();
        }
    }
}
