namespace Flash.UpdateTool.Configuration.Services;

public interface IPlexTypeService
{
    void UpdatePlexType(string instrumentVersion, string instrumentType, string[] twoPlexSerialNumbers, string systemFeatureFile);
}
