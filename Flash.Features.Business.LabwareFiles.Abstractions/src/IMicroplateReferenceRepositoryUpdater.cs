namespace Flash.Features.Business.LabwareFiles.Abstractions;

/// <summary>
/// Fills the microplate reference repository from the labware files.
/// </summary>
public interface IMicroplateReferenceRepositoryUpdater
{
    void UpdateFromFiles();
}
