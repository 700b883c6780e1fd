// Stand-in for IdentityServer4.EntityFramework.Options.ConfigurationStoreOptions of IdentityServer4.EntityFramework.Storage.
using System;
using Microsoft.EntityFrameworkCore;

namespace IdentityServer4.EntityFramework.Options
{
    public class ConfigurationStoreOptions
    {
        public Action<DbContextOptionsBuilder> ConfigureDbContext { get; set; }
    }
}
