/*
 * Registers the SQLite-backed ApplicationDbContext and the database seeder, and at startup
 * migrates the database and seeds it. AddNorvoLioEntities belongs in service registration.
 * UseNorvoLioEntities runs later, after the application is built: it opens a scope, migrates the
 * two IdentityServer contexts and then this context, and blocks on Seed until seeding is done.
 */
using IdentityServer4.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Seeders;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities
{
    [ExcludeFromCodeCoverage]
    public static class NorvoLioEntitiesConfigurator
    {
        #region Public Methods

        //Configurator for adding sql entities
        public static void AddNorvoLioEntities(this IServiceCollection services, string connectionString)
        {
            services.AddDbContext<ApplicationDbContext>(options => options.UseSqlite(connectionString));

            // Scoped, so each seeding run shares the context instances of the scope that resolved
            // it.
            services.AddScoped<IDatabaseSeeder, DatabaseSeeder>();
        }

        //Configurator for using sql entities
        public static void UseNorvoLioEntities(this IApplicationBuilder app, IList<Client> clients, IList<ApiScope> scopes,
            IList<SeedableRole> roles, bool seedTestUsers)
        {
            // Database contexts are scoped services, so they are resolved from this temporary
            // scope, which is disposed when the method returns.
            using var serviceScope = app.ApplicationServices.GetRequiredService<IServiceScopeFactory>().CreateScope();
            //Migrate db
            serviceScope.ServiceProvider.GetRequiredService<IdentityServer4.EntityFramework.DbContexts.PersistedGrantDbContext>().Database.Migrate();
            serviceScope.ServiceProvider.GetRequiredService<IdentityServer4.EntityFramework.DbContexts.ConfigurationDbContext>().Database.Migrate();
            // All three migrations finish before seeding starts, so the seeder finds the tables in
            // place.
            serviceScope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.Migrate();

            //Seed Database
            serviceScope.ServiceProvider.GetRequiredService<IDatabaseSeeder>().Seed(clients, scopes, roles, seedTestUsers, true).Wait();
        }

        #endregion Public Methods
    }
}
