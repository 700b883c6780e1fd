/*
 * Registers the business-layer services with the dependency injection container and binds three
 * configuration sections to options types. It also starts and stops four background runners in a
 * fixed order. AddNorvoLioBusinessLogic and AddHostedServices must run while the service collection
 * is being built. UseHostedServices and StopHostedServices run later, against the built provider.
 * The runners are singletons, so Stop reaches the same instances that Start started, even though
 * each call resolves them through its own short-lived scope.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Certificates;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Certificates.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.LogRolloverPolicies;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.LogRolloverPolicies.Interface;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Logs;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Logs.Interface;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Roles.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using IdentityServer4.Services;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic
{
    [ExcludeFromCodeCoverage]
    public static class NorvoLioBusinessLogicConfigurator
    {
        /// <summary>
        /// Registers only the runners. Starting them is left to UseHostedServices, so adding them
        /// here does not begin any background work.
        /// </summary>
        public static void AddHostedServices(this IServiceCollection services)
        {
            // Singleton lifetime keeps one instance per runner for the whole process. That is what
            // lets StopHostedServices, using a different scope, stop the instance
            // UseHostedServices started.
            services.AddSingleton<IMasterStatusCheckRunner, MasterStatusCheckRunner>();
            services.AddSingleton<IUdpDiscoveryService, UdpDiscoveryService>();
            services.AddSingleton<ICachedUsersCleaner, CachedUsersCleaner>();
            services.AddSingleton<IDatabaseCleaner, DatabaseCleaner>();
        }

        /// <summary>
        /// Starts the runners synchronously. It blocks on each task until it completes, and
        /// finishes before returning. The scope lives only for this method and is disposed at its
        /// end. The singleton runners outlive it, but transient or scoped services resolved here,
        /// such as the settings service, are disposed with it.
        /// </summary>
        public static void UseHostedServices(this IApplicationBuilder app)
        {
            using var scope = app.ApplicationServices.GetRequiredService<IServiceScopeFactory>().CreateScope();
            // The UDP discovery settings are read first, blocking on the task, because whether the
            // discovery runner starts depends on them.
            var udpDiscoverySettings = scope.ServiceProvider.GetRequiredService<ISettingsService>().GetUdpDiscoverySettings().Result;

            // Starting in this order means the status check, users cleaner and database cleaner
            // always start. An exception from any Start stops the runners after it from being
            // started.
            scope.ServiceProvider.GetRequiredService<IMasterStatusCheckRunner>().Start().Wait();
            scope.ServiceProvider.GetRequiredService<ICachedUsersCleaner>().Start().Wait();
            scope.ServiceProvider.GetRequiredService<IDatabaseCleaner>().Start().Wait();
            // Discovery starts only when the stored settings enable it. With it disabled, the
            // singleton is never resolved here.
            if (udpDiscoverySettings.IsEnabled)
            {
                scope.ServiceProvider.GetRequiredService<IUdpDiscoveryService>().Start().Wait();
            }
        }

        /// <summary>
        /// Stops all four runners in the same order they are started. The discovery runner is
        /// stopped unconditionally, so its Stop is called even when UseHostedServices never started
        /// it.
        /// </summary>
        public static void StopHostedServices(this IApplicationBuilder app)
        {
            using var scope = app.ApplicationServices.GetRequiredService<IServiceScopeFactory>().CreateScope();

            scope.ServiceProvider.GetRequiredService<IMasterStatusCheckRunner>().Stop().Wait();
            scope.ServiceProvider.GetRequiredService<ICachedUsersCleaner>().Stop().Wait();
            scope.ServiceProvider.GetRequiredService<IDatabaseCleaner>().Stop().Wait();
            scope.ServiceProvider.GetRequiredService<IUdpDiscoveryService>().Stop().Wait();
        }

        /// <summary>
        /// The lifetimes matter: scoped services get one instance per request scope, transient ones
        /// a new instance per resolution, and singletons one instance for the process.
        /// </summary>
        public static void AddNorvoLioBusinessLogic(this IServiceCollection services, IConfiguration configuration)
        {
            // Password.
            services.AddTransient<IPasswordHasher<User>, BlowfishPasswordHasher>();

            // IdentityServer4 calls IProfileService to decide which user claims go into issued
            // tokens and the userinfo response.
            services.AddScoped<IProfileService, CustomProfileService>();

            services.AddScoped<ICertificatesService, CertificatesService>();

            // User.
            services.AddTransient<IUserFactory, UserFactory>();
            services.AddTransient<IUserMigrationService, UserMigrationService>();
            services.AddTransient<IUserService, UserService>();
            services.AddTransient<IUserRoleAssignmentService, UserRoleAssignmentService>();
            services.AddTransient<IUserPasswordManagementService, UserPasswordManagementService>();

            // Client.
            services.AddTransient<IClientFactory, ClientFactory>();
            services.AddTransient<IClientsService, ClientsService>();

            // IFileSystem wraps the real file system behind an interface, so services that take it
            // can be given a substitute file system in tests.
            services.AddSingleton<IFileSystem, FileSystem>();

            services.AddScoped<ILogService, LogService>();
            services.AddScoped<ILogRolloverPolicyService, LogRolloverPolicyService>();

            // Role.
            services.AddTransient<IRoleService, RoleService>();

            // Role group.
            services.AddTransient<IRoleGroupService, RoleGroupService>();
            services.AddTransient<IRoleGroupAssignmentService, RoleGroupAssignmentService>();

            // Common services.
            services.AddScoped<IBackupService, BackupService>();
            services.AddSingleton<IExcludedEndpointsProvider, ExcludedEndpointsProvider>();
            services.AddTransient<ISettingsService, SettingsService>();
            services.AddTransient<IProxyUserClientService, ProxyUserClientService>();
            services.AddTransient<IForwardedResponseDispatcher, ForwardedResponseDispatcher>();
            services.AddTransient<IDiscoveredUrlResolver, DiscoveredUrlResolver>();
            services.AddTransient<IDiscoveryResponseProvider, DiscoveryResponseProvider>();
            services.AddTransient<IRequestsProxyTarget, MasterProxyTarget>();
            services.AddTransient<IForwardedTokenResponseProcessor, ForwardedTokenResponseProcessor>();
            services.AddScoped<IMasterService, MasterService>();
            services.AddScoped<IMasterStatusChecker, MasterStatusChecker>();
            services.AddScoped<ITrustCertificateService, TrustCertificateService>();
            services.AddScoped<IMasterCertificateService, MasterCertificateService>();

            // Each Configure call binds the named configuration section to an options type.
            // Consumers read it through IOptions<T>. A missing section leaves the type at its
            // defaults rather than failing.
            services.Configure<HealthCheck>(configuration.GetSection("HealthCheck"));
            services.Configure<HostedServiceSettings>(configuration.GetSection("HostedServiceSettings"));
            services.Configure<HttpSettings>(configuration.GetSection("HttpSettings"));
        }
    }
}
