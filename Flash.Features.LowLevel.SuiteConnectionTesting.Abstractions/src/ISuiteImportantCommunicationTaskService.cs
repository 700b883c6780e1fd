namespace Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;

/// <summary>
/// What is done when the Suite connection is (re)established or lost.
/// </summary>
public interface ISuiteImportantCommunicationTaskService
{
    void SynchronizeTimeWithSuiteHost();
    Task SynchronizeMasterUrlAsync();
    Task RegisterInstrumentAsync();
    Task SynchronizeLabwareFilesAsync();
    Task CreateMissingPlateExperimentSynchronizationTaskAsync(bool trySendToSuiteImmediately);
}
