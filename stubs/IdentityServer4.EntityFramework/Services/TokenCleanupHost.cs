// Stand-in for IdentityServer4.EntityFramework's TokenCleanupHost: deletes expired persisted grants periodically.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace IdentityServer4.EntityFramework
{
    public class TokenCleanupHost : BackgroundService
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly OperationalStoreOptions _options;
        private readonly ILogger<TokenCleanupHost> _logger;

        public TokenCleanupHost(IServiceScopeFactory scopeFactory, OperationalStoreOptions options, ILogger<TokenCleanupHost> logger)
        {
            _scopeFactory = scopeFactory;
            _options = options;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var interval = TimeSpan.FromSeconds(Math.Max(1, _options.TokenCleanupInterval));
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(interval, stoppingToken);
                    await RemoveExpiredGrantsAsync(stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Removing expired grants failed");
                }
            }
        }

        public async Task RemoveExpiredGrantsAsync(CancellationToken cancellationToken = default)
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<PersistedGrantDbContext>();
            int found;
            do
            {
                var expired = await context.PersistedGrants
                    .Where(x => x.Expiration < DateTime.UtcNow)
                    .OrderBy(x => x.Key)
                    .Take(_options.TokenCleanupBatchSize)
                    .ToListAsync(cancellationToken);
                found = expired.Count;
                if (found > 0)
                {
                    _logger.LogInformation("Removing {count} expired grants", found);
                    context.PersistedGrants.RemoveRange(expired);
                    await context.SaveChangesAsync(cancellationToken);
                }
            } while (found >= _options.TokenCleanupBatchSize && found > 0);
        }
    }
}
