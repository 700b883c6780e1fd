using Flash.Storages.Entities.Models;
using Microsoft.EntityFrameworkCore;

namespace Flash.Storages.Entities;

/// <summary>
/// The instrument's database (SQLite).
/// </summary>
public class FlashDbContext : DbContext
{
    public FlashDbContext(DbContextOptions<FlashDbContext> options) : base(options)
    {
    }

    public DbSet<FlashPlate> FlashPlates => Set<FlashPlate>();

    public DbSet<SynchronizationTask> SynchronizationTasks => Set<SynchronizationTask>();

    public DbSet<FirmwareUpdateInfo> FirmwareUpdateInfo => Set<FirmwareUpdateInfo>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<FlashPlate>().HasIndex(p => p.Uuid).IsUnique();
        modelBuilder.Entity<SynchronizationTask>()
            .HasOne(t => t.FlashPlate)
            .WithMany(p => p.SynchronizationTasks)
            .HasForeignKey(t => t.FlashPlateId)
            .OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<SynchronizationTask>().HasIndex(t => t.SynchronizationStatus);
    }
}
