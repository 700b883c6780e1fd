using Flash.Storages.Entities.Models;
using Microsoft.EntityFrameworkCore;

namespace Flash.Storages.Entities;

/// <summary>
/// The backend's database (SQLite).
/// </summary>
public class FlashDbContext : DbContext
{
    public FlashDbContext(DbContextOptions<FlashDbContext> options) : base(options)
    {
    }

    public DbSet<FirmwareUpdateInfo> FirmwareUpdateInfo { get; set; }
}
