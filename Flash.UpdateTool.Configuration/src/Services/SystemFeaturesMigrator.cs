/*
 * Deletes the two old system-features copies next to the given file, e.g. "Features.json" yields
 * "Features.json.old" and "Features.var.json.old". File.Delete raises no error when a file is
 * already absent.
 */
namespace Flash.UpdateTool.Configuration.Services;

using System.IO;
using log4net;

public class SystemFeaturesMigrator : ISystemFeaturesMigrator
{
    private readonly ILog _log = LogManager.GetLogger(typeof(SystemFeaturesMigrator));
    
    public void MigrateSystemFeatures(string systemFeatureFile)
    {
        var containerDirectory = Path.GetDirectoryName(systemFeatureFile);
        var systemFeaturesFileNameWithoutExtension = Path.GetFileNameWithoutExtension(systemFeatureFile);
        var systemFeatureJsonOldFile = Path.Combine(containerDirectory, $"{systemFeaturesFileNameWithoutExtension}.json.old");
        var systemFeatureVarOldFile = Path.Combine(containerDirectory, $"{systemFeaturesFileNameWithoutExtension}.var.json.old");

        _log.Info($"Removing {systemFeatureJsonOldFile}");
        // MigratorService calls this only after the plex type is decided, since that decision
        // reads these files.
        File.Delete(systemFeatureJsonOldFile);
        _log.Info($"Removing {systemFeatureVarOldFile}");
        File.Delete(systemFeatureVarOldFile);
    }
}
