namespace Flash.Features.Business.LabwareFiles.Abstractions;

/// <summary>
/// Takes the labware definitions the Suite holds into the instrument's labware folder.
/// </summary>
public interface ILabwareSynchronizingService
{
    Task UpdateLabwareFilesAsync();
}
