namespace Flash.UpdateTool.Configuration.Services;

using Common.Instrument;

public interface ISystemFeaturesService
{
    PlexType GetPlexType(string systemFeatureFile);
}
