/*
 * Builds the system feature DTO by copying the fields that do not depend on plex type. The imaging
 * feature is then taken from either the FivePlex or the TwoPlex section, according to the
 * instrument's plex type.
 */
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Instrument;
using Flash.Configuration;
using Flash.UIService.Controllers.Dtos;

namespace Flash.UIService.Extensions;

public static class SystemFeatureConfigJsonExtension
{
    public static SystemFeatureConfigDto ConvertToConfigDto(
        this SystemFeatureConfigJson systemFeatureConfig, InstrumentSettingsJson instrumentSettings)
    {
        // Any plex type other than FivePlex, not only TwoPlex, gets the TwoPlex imaging feature.
        return new SystemFeatureConfigDto
        {
            CyclingFeature = systemFeatureConfig.CyclingFeature,
            MaxTaskCount = systemFeatureConfig.MaxTaskCount,
            PrimingRollingFeature = systemFeatureConfig.PrimingRollingFeature,
            ImagingFeature = instrumentSettings.PlexType == PlexType.FivePlex
                ? systemFeatureConfig.FivePlex.ImagingFeature
                : systemFeatureConfig.TwoPlex.ImagingFeature
        };
    }
}
