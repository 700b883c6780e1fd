using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.SupportPackages.Abstractions;

public interface ISupportPackageService
{
    /// <summary>Cancels a running export or upload; returns once it has stopped.</summary>
    bool CancelExporting();

    /// <summary>Generates a support package and copies it to the removable disk.</summary>
    Task<ServiceResponse> ExportToRemovable(DateTime fromDate, DateTime toDate);

    /// <summary>Generates a support package into a temporary zip (the caller owns the file).</summary>
    SupportPackageGenerationResult GeneratePackage(DateTime since, DateTime until);

    /// <summary>Generates a support package and uploads it to the Suite.</summary>
    Task<ServiceResponse> UploadToSuiteAsync(DateTime fromDate, DateTime toDate);
}
