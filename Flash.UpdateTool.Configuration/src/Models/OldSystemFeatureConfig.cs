/*
 * Gives the shape that SystemFeaturesService deserializes old system-features JSON into; only
 * ImagingFeature is read there.
 */
namespace Flash.UpdateTool.Configuration.Models;

public class OldSystemFeatureConfig
{
    public CyclingFeature CyclingFeature { get; set; }
    public ImagingFeature ImagingFeature { get; set; }
    public int MaxTaskCount { get; set; }
    public PrimingRollingFeature PrimingRollingFeature { get; set; }
}
