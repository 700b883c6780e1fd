namespace Flash.Storages.Entities.Services.Interfaces;

/// <summary>
/// Creates the database file, or brings it to the latest schema.
/// </summary>
public interface IDatabaseMigrator
{
    Task MigrateAsync();
}
