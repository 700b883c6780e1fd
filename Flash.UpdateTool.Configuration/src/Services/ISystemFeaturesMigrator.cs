namespace Flash.UpdateTool.Configuration.Services;

public interface ISystemFeaturesMigrator
{
    void MigrateSystemFeatures(string systemFeatureFile);
}
