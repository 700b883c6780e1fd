namespace Flash.Features.Business.ResourcesAvailability.Abstractions;

/// <summary>
/// Tells whether the instrument has the resources (disk space) to run the plates it holds.
/// </summary>
public interface IResourcesAvailabilityChecker
{
    bool HasFreeDiskSpaceToRunAllPlates();
}
