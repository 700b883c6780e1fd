/*
 * Registers a repository whose implementation is built by reflection, with the service registered
 * for a chosen DbContext type passed as its constructor argument.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddTransientWithContext<TService, TImplementation, TContext, TEntity, TKey>(this IServiceCollection services)
            where TService : class, IReadonlyRepository<TEntity, TKey>
            where TImplementation : BaseReadonlyRepository<TEntity, TKey>, TService
            where TEntity : class
            where TContext : DbContext
        {
            // Each resolution creates a new instance. The TContext service is fetched from the
            // provider, and Activator.CreateInstance picks the TImplementation constructor that
            // accepts that object's type, so the implementation needs a public constructor taking
            // it.
            services.AddTransient<TService, TImplementation>(serviceProvider => (TImplementation)
                                                          Activator.CreateInstance(typeof(TImplementation),
                                                          serviceProvider.GetService(typeof(TContext))));
            return services;
        }
    }
}
