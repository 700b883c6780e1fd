namespace Flash.Features.Business.PlateProcessing.Abstractions;

public interface INormalOperatorInitializer
{
    void QueueScanAllBarcodesOnInitialization();

    void StartWorker();
}
