// Stand-in for IdentityServer4.EntityFramework.Options.OperationalStoreOptions of IdentityServer4.EntityFramework.Storage.
using System;
using Microsoft.EntityFrameworkCore;

namespace IdentityServer4.EntityFramework.Options
{
    public class OperationalStoreOptions
    {
        public Action<DbContextOptionsBuilder> ConfigureDbContext { get; set; }

        public bool EnableTokenCleanup { get; set; }

        // seconds
        public int TokenCleanupInterval { get; set; } = 3600;

        public int TokenCleanupBatchSize { get; set; } = 100;
    }
}
