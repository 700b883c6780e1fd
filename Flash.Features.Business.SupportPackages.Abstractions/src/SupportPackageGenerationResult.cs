namespace Flash.Features.Business.SupportPackages.Abstractions;

public sealed class SupportPackageGenerationResult
{
    private SupportPackageGenerationResult(bool isSuccess, bool canceled, string packageName, bool logsDirectoriesAreEmpty,
        string packagePath, IReadOnlyCollection<string> skippedFiles)
    {
        IsSuccess = isSuccess;
        Canceled = canceled;
        PackageName = packageName;
        LogsDirectoriesAreEmpty = logsDirectoriesAreEmpty;
        PackagePath = packagePath;
        SkippedFiles = skippedFiles;
    }

    public bool Canceled { get; }
    public bool HasSkippedFiles => SkippedFiles.Count > 0;
    public bool IsSuccess { get; }
    public bool LogsDirectoriesAreEmpty { get; }
    public string PackageName { get; }
    public string PackagePath { get; }
    public IReadOnlyCollection<string> SkippedFiles { get; }

    public static SupportPackageGenerationResult CancelResponse() =>
        new(false, true, null, false, null, Array.Empty<string>());

    public static SupportPackageGenerationResult SuccessResponse(string packageName, bool logsDirectoriesAreEmpty,
        string packagePath, IReadOnlyCollection<string> skippedFiles) =>
        new(true, false, packageName, logsDirectoriesAreEmpty, packagePath, skippedFiles);
}
