using Flash.Storages.Entities.Services.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Flash.Storages.Entities.Services;

/// <summary>
/// Puts the database file in write-ahead-log mode, so the synchronizers read while the features write.
/// </summary>
public class DatabaseConfigurator : IDatabaseConfigurator
{
    private readonly FlashDbContext _dbContext;

    public DatabaseConfigurator(FlashDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task ConfigureAsync()
    {
        await _dbContext.Database.ExecuteSqlRawAsync("PRAGMA journal_mode=WAL;");
    }
}
