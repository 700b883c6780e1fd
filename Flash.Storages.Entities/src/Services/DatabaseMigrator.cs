using Flash.Storages.Entities.Services.Interfaces;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Talbetra.Flash.Common.Logger;

namespace Flash.Storages.Entities.Services;

/// <inheritdoc />
public class DatabaseMigrator : IDatabaseMigrator
{
    private readonly FlashDbContext _dbContext;
    private readonly ICSWLogger _logger;

    public DatabaseMigrator(FlashDbContext dbContext, ICSWLogger logger)
    {
        _dbContext = dbContext;
        _logger = logger;
    }

    public async Task MigrateAsync()
    {
        // SQLite makes the file but not its folder.
        var dataSource = new SqliteConnectionStringBuilder(_dbContext.Database.GetConnectionString()).DataSource;
        var directory = Path.GetDirectoryName(Path.GetFullPath(dataSource));
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        var pending = (await _dbContext.Database.GetPendingMigrationsAsync()).ToList();
        _logger.LogInfo($"Database {dataSource}: {pending.Count} migration(s) to apply");
        await _dbContext.Database.MigrateAsync();
    }
}
