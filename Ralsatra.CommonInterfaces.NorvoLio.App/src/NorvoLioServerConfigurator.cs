/*
 * Sets up an IdentityServer4 token server with ASP.NET Core Identity, JWT bearer authentication
 * and SQLite-backed Entity Framework stores. AddNorvoLioServer runs during service registration.
 * It binds HostingSettings and IdentityServerConfiguration, loads the signing certificate and
 * registers identity, authentication and both IdentityServer stores. The configuration store goes
 * through AddConfigurationStoreWithCustomCors. UseNorvoLioServer runs later on the built
 * application: it adds the pipeline middleware, then opens the same SQLite database once to apply
 * lockout, master and log rollover settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Options;
using IdentityServer4.EntityFramework.Storage;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Ralsatra.CommonInterfaces.Common.Helpers;
using Ralsatra.CommonInterfaces.Common.Models.Options;
using Ralsatra.CommonInterfaces.NorvoLio.App.Middleware;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;

namespace Ralsatra.CommonInterfaces.NorvoLio.App
{
    [ExcludeFromCodeCoverage]
    internal static class NorvoLioServerConfigurator

    {
        public static void AddNorvoLioServer(this IServiceCollection services, IConfiguration configuration,
            string connectionString)
        {
            Console.WriteLine("Setting up Identity Server");

            //Load https certificate
            var hostingSettings = new HostingSettings();
            configuration.Bind("HostingSettings", hostingSettings);
            // The certificate loaded here is used further down as the IdentityServer signing
            // credential.
            var certificate = CertificateLoader.Load(hostingSettings.ServerCertificate);

            var identityServerConfiguration = new IdentityServerConfiguration();
            configuration.Bind("IdentityServerConfiguration", identityServerConfiguration);

            services.AddTransient<ClientLoggingMiddleware>();
            services.AddTransient<InstrumentIdentifierLoggingMiddleware>();
            services.AddTransient<CorrelationIdLoggingMiddleWare>();

            // Password and user rules come from the static NorvoLioServerConfig, not from bound
            // configuration.
            services.AddIdentity<User, Role>(options =>
                {
                    options.Password.RequireDigit = NorvoLioServerConfig.PasswordConfiguration.RequireDigit;
                    options.Password.RequireLowercase = NorvoLioServerConfig.PasswordConfiguration.RequireLowercase;
                    options.Password.RequireNonAlphanumeric =
                        NorvoLioServerConfig.PasswordConfiguration.RequireNonAlphanumeric;
                    options.Password.RequireUppercase = NorvoLioServerConfig.PasswordConfiguration.RequireUppercase;
                    options.Password.RequiredLength = NorvoLioServerConfig.PasswordConfiguration.RequiredLength;
                    options.Password.RequiredUniqueChars =
                        NorvoLioServerConfig.PasswordConfiguration.RequiredUniqueChars;
                    options.User.RequireUniqueEmail = NorvoLioServerConfig.UserConfiguration.RequireUniqueEmail;
                    options.User.AllowedUserNameCharacters =
                        NorvoLioServerConfig.UserConfiguration.AllowedUserNameCharacters;
                    // Lockout duration and attempt limit are not set here; UseNorvoLioServer
                    // overwrites them with values read from the database.
                    options.Lockout.AllowedForNewUsers = true;
                })
                .AddEntityFrameworkStores<ApplicationDbContext>();
            services.AddAuthorization();
            services.AddAuthentication(options =>
                {
                    // JWT bearer is the default for both authenticate and challenge, so endpoints
                    // that name no scheme validate bearer tokens and challenge with a bearer
                    // response.
                    options.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                    options.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
                })
                .AddJwtBearer(options =>
                {
                    options.Authority = identityServerConfiguration.Authority;

                    var issuers = identityServerConfiguration.Issuers.Select(i => i.Trim().ToLowerInvariant());

                    options.TokenValidationParameters = new TokenValidationParameters
                    {
                        ValidateIssuerSigningKey = false,
                        ValidateAudience = false,
                        ValidateIssuer = true,
                        ValidIssuers = issuers
                    };

                    // This handler serves backchannel calls to the Authority. A server certificate
                    // is accepted according to CertificatesHelper.ServerCertificateIsValid, and
                    // only the certificate argument is passed on.
                    options.BackchannelHttpHandler = new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback = (_, certificateParam, _, _) =>
                        {
                            return CertificatesHelper.ServerCertificateIsValid(certificateParam);
                        }
                    };
                });
            // Uses the assembly name of ApplicationDbContext, so EF looks for the migrations of
            // both IdentityServer contexts in that assembly.
            var migrationsAssembly = typeof(ApplicationDbContext).GetTypeInfo().Assembly.GetName().Name;
            services.AddIdentityServer()
                .AddSigningCredential(certificate)
                .AddConfigurationStoreWithCustomCors(options =>
                {
                    // Both stores share one connection string. Split queries make each Include
                    // load through its own SQL statement instead of one joined query.
                    options.ConfigureDbContext = b => b.UseSqlite(connectionString,
                        sql =>
                        {
                            sql.MigrationsAssembly(migrationsAssembly);
                            sql.UseQuerySplittingBehavior(
                                QuerySplittingBehavior.SplitQuery);
                        });
                })
                .AddOperationalStore(options =>
                {
                    options.ConfigureDbContext = b => b.UseSqlite(connectionString,
                        sql =>
                        {
                            sql.MigrationsAssembly(migrationsAssembly);
                            sql.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery);
                        });

                    // Expired operational grants are removed periodically in the background.
                    options.EnableTokenCleanup = true;
                })
                .AddResourceOwnerValidator<ResourceOwnerPasswordValidator>();
        }

        public static void UseNorvoLioServer(this IApplicationBuilder app, string connectionString)
        {
            // MustChangePasswordMiddleware is added after authentication and authorization, so it
            // runs with the request's user already resolved.
            app.UseIdentityServer();
            app.UseAuthentication();
            app.UseAuthorization();

            app.UseMiddleware<MustChangePasswordMiddleware>();

            // The using block disposes the connection even if one of the SettingsManager calls
            // throws.
            using (var db = new Microsoft.Data.Sqlite.SqliteConnection(connectionString))
            {
                db.Open();

                // The duration is read as minutes: a stored 15 gives a 15 minute lockout.
                var (lockoutDuration, attempts) = SettingsManager.GetLockoutSettings(db);

                // This writes into the options instance that IOptions<IdentityOptions> returns, so
                // consumers reading those options see the database values.
                var identityOptions = app.ApplicationServices.GetRequiredService<IOptions<IdentityOptions>>();
                identityOptions.Value.Lockout.DefaultLockoutTimeSpan = TimeSpan.FromMinutes(lockoutDuration);
                identityOptions.Value.Lockout.MaxFailedAccessAttempts = attempts;

                // Both setting groups are applied over the same open connection, after the lockout
                // values.
                SettingsManager.SetMasterSettings(db);
                SettingsManager.SetLogRolloverPoliciesSettings(db);

                db.Close();
            }
        }

        /// <summary>
        /// Registers the configuration DbContext with the given options, which may be null, plus
        /// the EF client and resource stores and CorsPolicyService as the CORS policy service.
        /// </summary>
        private static IIdentityServerBuilder AddConfigurationStoreWithCustomCors(this IIdentityServerBuilder builder,
            Action<ConfigurationStoreOptions> storeOptionsAction = null)
        {
            builder.Services.AddConfigurationDbContext<ConfigurationDbContext>(storeOptionsAction);
            builder.AddClientStore<IdentityServer4.EntityFramework.Stores.ClientStore>();
            builder.AddResourceStore<IdentityServer4.EntityFramework.Stores.ResourceStore>();
            builder.AddCorsPolicyService<CorsPolicyService>();

            return builder;
        }
    }
}
