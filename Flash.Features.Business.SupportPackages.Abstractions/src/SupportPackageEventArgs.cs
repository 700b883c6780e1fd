namespace Flash.Features.Business.SupportPackages.Abstractions;

/// <summary>Status of the support package export/upload, published on the event bus.</summary>
public class SupportPackageEventArgs : EventArgs
{
    public SupportPackageEventArgs(SupportPackageStatus status)
    {
        Status = status;
    }

    public SupportPackageStatus Status { get; private set; }

    public void SetSPStatus(SupportPackageStatus status)
    {
        Status = status;
    }
}
