namespace Flash.Features.Business.SupportPackages.Abstractions;

public enum SupportPackageStatus
{
    NotStarted,
    Generating,
    Uploading,
    Finished,
    Cancelled
}
