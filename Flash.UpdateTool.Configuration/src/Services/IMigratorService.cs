namespace Flash.UpdateTool.Configuration.Services;

using Data;

public interface IMigratorService
{
    void Migrate(string newFile, string oldFile, InstrumentMigration settings, string instrumentVersion, string instrumentType);

    void MigrateSystemFeatures(string systemFeaturesPath, InstrumentMigration settings, string instrumentVersion, string instrumentType);
}
