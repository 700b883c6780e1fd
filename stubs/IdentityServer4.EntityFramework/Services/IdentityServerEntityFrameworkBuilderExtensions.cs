// Stand-in for IdentityServer4.EntityFramework's AddOperationalStore: persisted grants in EF, and the expired-grant clean-up.
using System;
using IdentityServer4.EntityFramework;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Options;
using IdentityServer4.EntityFramework.Stores;
using IdentityServer4.Stores;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class IdentityServerEntityFrameworkBuilderExtensions
    {
        public static IIdentityServerBuilder AddOperationalStore(this IIdentityServerBuilder builder,
            Action<OperationalStoreOptions> storeOptionsAction = null)
        {
            var options = new OperationalStoreOptions();
            storeOptionsAction?.Invoke(options);
            builder.Services.AddSingleton(options);

            builder.Services.AddDbContext<PersistedGrantDbContext>(b => options.ConfigureDbContext?.Invoke(b));
            builder.Services.AddTransient<IPersistedGrantStore, PersistedGrantStore>();

            if (options.EnableTokenCleanup)
            {
                builder.Services.AddHostedService<TokenCleanupHost>();
            }

            return builder;
        }
    }
}
