/*
 * Holds the imaging exposure and gain limits and the filter list; SystemFeaturesService counts
 * AvailableImagingFilters to decide the plex type.
 */
namespace Flash.UpdateTool.Configuration.Models;

using System.Collections.Generic;

public class ImagingFeature
{
    public float MaxImagingExposure { get; set; }
    public float MaxImagingGain { get; set; }
    public float MinImagingExposure { get; set; }
    public float MinImagingGain { get; set; }
    public IEnumerable<ImagingFilterDefinition> AvailableImagingFilters { get; set; }
}
