namespace Flash.Features.Business.SupportPackages.Abstractions;

/// <summary>Values of <c>SupportPackageConfigJson.UploadFrequency</c>.</summary>
public enum SupportPackageUploadFrequency
{
    Disabled = 0,
    Daily = 1,
    Weekly = 2,
    Monthly = 3
}
