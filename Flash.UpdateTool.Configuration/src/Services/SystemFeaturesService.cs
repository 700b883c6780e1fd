/*
 * Infers the plex type from the number of imaging filters listed in the old system-features copies
 * "<name>.json.old" and "<name>.var.json.old" next to the given file. Exactly two filters means
 * dual-plex. Any other count, including zero from a missing or unreadable file, means five-plex.
 */
namespace Flash.UpdateTool.Configuration.Services;

using System;
using System.IO;
using System.Linq;
using Common.Instrument;
using log4net;
using Models;
using Newtonsoft.Json;

public class SystemFeaturesService : ISystemFeaturesService
{
    private readonly ILog _log = LogManager.GetLogger(typeof(SystemFeaturesService));

    public PlexType GetPlexType(string systemFeatureFile)
    {
        var containerDirectory = Path.GetDirectoryName(systemFeatureFile);
        var systemFeaturesFileNameWithoutExtension = Path.GetFileNameWithoutExtension(systemFeatureFile);
        var systemFeatureJsonOldFile = Path.Combine(containerDirectory, $"{systemFeaturesFileNameWithoutExtension}.json.old");
        var systemFeatureVarOldFile = Path.Combine(containerDirectory, $"{systemFeaturesFileNameWithoutExtension}.var.json.old");
        
        var oldSystemFeatureConfigJson = ReadOldSystemFeatures(systemFeatureJsonOldFile);
        var oldSystemFeatureConfigVar = ReadOldSystemFeatures(systemFeatureVarOldFile);
        
        int availableFiltersCount;
        // The variable copy's filter list takes precedence when it has an ImagingFeature with at
        // least one filter; otherwise the base copy's count is used. For example, an empty
        // variable list and a base list of 2 filters gives DualPlex.
        if (oldSystemFeatureConfigVar?.ImagingFeature is not null)
        {
            availableFiltersCount = oldSystemFeatureConfigVar.ImagingFeature.AvailableImagingFilters.Any()
                ? oldSystemFeatureConfigVar.ImagingFeature.AvailableImagingFilters.Count()
                : oldSystemFeatureConfigJson?.ImagingFeature.AvailableImagingFilters.Count() ?? 0;
        }
        else
        {
            availableFiltersCount = oldSystemFeatureConfigJson?.ImagingFeature.AvailableImagingFilters.Count() ?? 0;
        }

        // Only two filters are available in 2 plex instrument.
        if (availableFiltersCount != 2)
        {
            return PlexType.FivePlex;
        }

        return PlexType.DualPlex;
    }

    /// <summary>
    /// Returns null, after logging, when the file is absent or cannot be parsed; the caller then
    /// falls back to the other copy or counts zero filters.
    /// </summary>
    private OldSystemFeatureConfig? ReadOldSystemFeatures(string path)
    {
        if (!File.Exists(path))
        {
            _log.Error(path + " doesn't exist");
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<OldSystemFeatureConfig>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            _log.Error("Failed to read SystemFeatures file (path: " + path + ")", e);
            return null;
        }
    }
}
