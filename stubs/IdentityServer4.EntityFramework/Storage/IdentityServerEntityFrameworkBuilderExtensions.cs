// Stand-in for IdentityServer4.EntityFramework.Storage's AddConfigurationDbContext registration.
using System;
using IdentityServer4.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace IdentityServer4.EntityFramework.Storage
{
    public static class IdentityServerEntityFrameworkBuilderExtensions
    {
        public static IServiceCollection AddConfigurationDbContext<TContext>(this IServiceCollection services,
            Action<ConfigurationStoreOptions> storeOptionsAction = null)
            where TContext : DbContext
        {
            var options = new ConfigurationStoreOptions();
            storeOptionsAction?.Invoke(options);
            services.AddSingleton(options);

            services.AddDbContext<TContext>(builder => options.ConfigureDbContext?.Invoke(builder));

            return services;
        }
    }
}
