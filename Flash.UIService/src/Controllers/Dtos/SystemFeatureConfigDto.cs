using Flash.Configuration;

namespace Flash.UIService.Controllers.Dtos;

/// <summary>
/// The system features of this instrument: the imaging feature is the one of its plex type.
/// </summary>
public class SystemFeatureConfigDto
{
    public CyclingFeature CyclingFeature { get; set; }

    public int MaxTaskCount { get; set; }

    public ImagingFeature ImagingFeature { get; set; }

    public PrimingRollingFeature PrimingRollingFeature { get; set; }
}
