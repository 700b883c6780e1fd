namespace Flash.Features.Business.TemporaryDataCleaners.Abstractions;

public interface ITemporaryDataCleanerWorker
{
    void StartWorker();

    void StopWorker();
}
