namespace Flash.Features.Business.SupportPackages.Abstractions;

public interface ISupportPackageUploadWorker
{
    void StartWorker();

    void StopWorker();
}
